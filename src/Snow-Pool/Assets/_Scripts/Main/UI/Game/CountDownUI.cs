/*
 * Runs the countdown overlay. When CountDown starts, it shows the tutorial and pops in the Ready
 * text, and two seconds later it moves StateManager into Game. When Game starts, Ready is swapped
 * for a popping Go text, and one second later the whole overlay hides.
 */
using System;
using DG.Tweening;
using HyperCasual;
using UniRx;
using UnityEngine;

public class CountDownUI : MonoBehaviour
{
    [SerializeField] private Transform ReadyText;
    [SerializeField] private GameObject GoText;
    [SerializeField] private GameObject TutorialViewer;

    int flagcount= 0;

    // Use this for initialization
    void Start () {

        // The overlay stays hidden until CountDown starts. The subscriptions below still fire
        // because they hang on StateManager streams, not on this object's updates.
        gameObject.SetActive(false);

        StateManager.CountDown.OnStart.Subscribe(_ => {
            flagcount = 0;
            gameObject.SetActive(true);
            TutorialViewer.SetActive(true);
            GoText.SetActive(false);
            ReadyText.gameObject.SetActive(true);

            ReadyText.localScale = Vector3.one * 0.1f;
            ReadyText.DOScale(1f, 0.7f).SetEase(Ease.OutBack);
        });

        // The switch to Game is timed from CountDown's start. The 0.7 s Ready tween therefore
        // finishes about 1.3 s before Go appears.
        StateManager.CountDown.OnStart.Delay(TimeSpan.FromSeconds(2f)).Subscribe(_ => {
            StateManager.Instance.ShiftTo(StateManager.Game);
        });

        StateManager.Game.OnStart.Subscribe(_ => {
            ReadyText.gameObject.SetActive(false);
            GoText.SetActive(true);
            GoText.transform.localScale = Vector3.one * 0.1f;
            GoText.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        });

        // The Go tween takes 0.3 s, so the text stays at full size for about 0.7 s before the
        // overlay hides.
        StateManager.Game.OnStart.Delay(TimeSpan.FromSeconds(1f)).Subscribe(_ =>
        {
            GoText.gameObject.SetActive(false);
            gameObject.SetActive(false);
        });
    }
}
