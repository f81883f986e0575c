/*
 * Rescue grows the arm from zero with an overshoot, and Bye shrinks it and then deactivates it.
 * Killing the running tween first stops a pending Bye from hiding an arm that was just rescued.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// DeadArea に落ちたプレイヤーを (ライフが残っていれば) 吊り上げるアーム
/// </summary>
public class RescueArm : MonoBehaviour
{
    public void Rescue()
    {
        gameObject.SetActive(true);
        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }

    public void Bye()
    {
        transform.DOKill();
        transform.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() => gameObject.SetActive(false));
    }
}
