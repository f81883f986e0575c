/*
 * Shows the matching screen. When matching starts, it places the player's controller and each
 * active enemy's controller onto plates that were built once in Start. It then pops those plates
 * in one by one with random gaps and moves the state machine to CountDown. Three handlers
 * subscribe to the Matching state. The immediate handler resets joinedIndex and activates the
 * object. The handler delayed by two frames fills plates through AddEnemy and starts the animation
 * coroutine. joinedIndex is the shared cursor into both lists. If the matching UI is disabled in
 * settings, matching goes straight to CountDown.
 */
using System.Collections;
using System.Collections.Generic;
using HyperCasual;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MatchingUI : MonoBehaviour
{

    [SerializeField]
    private BallHolderController Player;
    [SerializeField]
    private Transform matchingPlayersBase;
    [SerializeField]
    private Transform matchingPlayerObj;
    [SerializeField]
    private Transform joinedPlayerNameBase;
    [SerializeField]
    private Text    joinedPlayerNameText;

    private List<Transform> matchingPlayerUIs = new List<Transform>();
    private List<Text>      joinedPlayerNames = new List<Text>();

    private int             joinedIndex;

    private void Start()
    {
        // 初期化
        gameObject.SetActive(false);
        // One plate and one name label are created per PlayerNum, so the player plus all active
        // enemies must fit in that count or the lookup in AddEnemy goes past the list.
        InitUI(SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum);

        // Matching Start
        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            if(!SingletonMonoBehaviour<SettingManager>.Instance.EnableMatchingUI)
            {
                // Nothing else in this class leaves Matching except the coroutine's last step, so
                // skipping the screen has to shift the state itself.
                SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.CountDown);
                gameObject.SetActive(false);
                return;
            }
            // UI を開始
            joinedIndex = 0;
            gameObject.SetActive(true);
        });

        // Runs two frames after the start signal, after the handler above has reset joinedIndex
        // and activated the object. StartCoroutine cannot run on an inactive object.
        StateManager.Matching.OnStart.DelayFrame(2).Subscribe(_ =>
        {
            if(!SingletonMonoBehaviour<SettingManager>.Instance.EnableMatchingUI) return;
            // プレイヤーのプレート生成
            AddEnemy(Player, true);

            // エネミーのプレート生成
            BallHolderController.enemyIndex = 0;
            foreach (var enemy in SingletonMonoBehaviour<GameRuleController>.Instance.ActiveEnemies)
            {
                AddEnemy(enemy);
                BallHolderController.enemyIndex++;
            }

            StartCoroutine(StartMatchingAnimation());
        });

        // Matching End
        StateManager.Matching.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });
    }

    private void InitUI(int enemyNum)
    {
        for (int i = 0; i < enemyNum; i++)
        {
            var playerUI = Instantiate(matchingPlayerObj, matchingPlayersBase);
            var joinedPlayerNameTxt = Instantiate(joinedPlayerNameText, joinedPlayerNameBase);

            playerUI.gameObject           .SetActive(false);
            joinedPlayerNameTxt.gameObject.SetActive(false);

            matchingPlayerUIs.Add(playerUI);
            joinedPlayerNames.Add(joinedPlayerNameTxt);
        }
    }

    /// <summary>
    /// エネミーを追加する
    /// マッチング中でなくても追加可能
    /// </summary>
    private void AddEnemy(BallHolderController enemy, bool isPlayer = false)
    {
        //初期化
        enemy.initState();
        // The controller is reparented onto the plate at the cursor and posed on it. The player
        // faces one angle and enemies face the mirrored one.
        var holder = matchingPlayerUIs[joinedIndex];
        enemy.transform.SetParent(holder.transform, false);
        enemy.transform.localPosition = new Vector3(0, 60, -50);
        enemy.transform.localRotation = isPlayer? Quaternion.Euler(10, 150, -5): Quaternion.Euler(10, -150, 5);
        enemy.transform.localScale    = Vector3.one * 40;
        enemy.gameObject.SetActive(true);

        // Flattens the plate so it stays invisible until the animation scales Y back to 1.
        holder.localScale = new Vector3(1, 0.001f, 0.001f);

        joinedPlayerNames[joinedIndex].text = $"{enemy.PlayerName} 已加入";
        joinedPlayerNames[joinedIndex].gameObject.SetActive(false);
        joinedIndex++;
    }

    /// <summary>
    /// Plate 0 appears at once, and each later plate follows after a random gap. After the last
    /// plate it waits 1.3 s and shifts to CountDown.
    /// </summary>
    private IEnumerator StartMatchingAnimation()
    {
        // ReSharper disable once Unity.YieldNotInCoroutine
        yield return new WaitForEndOfFrame();

        // インスタンス情報を元に Matching プレート作る
        matchingPlayerUIs[0].localScale = new Vector3(1, 0, 0.4f);
        matchingPlayerUIs[0].DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
        matchingPlayerUIs[0].gameObject.SetActive(true);
        joinedPlayerNames[0].gameObject.SetActive(true);

        for (var i = 1; i < matchingPlayerUIs.Count; i++)
        {
            // The gap is rate squared times 1.4 plus 0.01 seconds. For example, Random.value 0.5
            // gives 0.25*1.4+0.01 = 0.36 s, so gaps run from 0.01 to 1.41 s and lean short.
            var rate = Random.value;
            rate *= rate;
            yield return new WaitForSeconds(rate * 1.4f + 0.01f);

            matchingPlayerUIs[i].localScale = new Vector3(1, 0.001f, 0.4f);
            matchingPlayerUIs[i].DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
            matchingPlayerUIs[i].gameObject.SetActive(true);
            joinedPlayerNames[i].gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(1.3f);

        SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.CountDown);
    }
}
