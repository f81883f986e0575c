/*
 * Shows the coin count kept in GameCtrl.instance.coin on a Text. AddCoin adds to that count at
 * once, then refreshes the text either immediately or after a delay through a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 金币显示
/// </summary>
public class CoinUnit : MonoBehaviour
{
    public Text coinText;

    public void SyncCoin()
    {
        coinText.text = GameCtrl.instance.coin.ToString();
    }

    /// <summary>
    /// 加金币：金币从 from 飞来，delay 秒后显示新的数量
    /// </summary>
    public void AddCoin(int count, Vector3 from, float delay = 0)
    {
        GameCtrl.instance.coin += count;
        // Unity does not start a coroutine on an inactive object, so an inactive unit refreshes
        // its text at once instead of waiting.
        if (delay > 0 && gameObject.activeInHierarchy)
        {
            StartCoroutine(SyncCoinLater(delay));
        }
        else
        {
            SyncCoin();
        }
    }

    IEnumerator SyncCoinLater(float delay)
    {
        yield return new WaitForSeconds(delay);
        SyncCoin();
    }
}
