/*
 * Spins an object from Success onward. It is hidden at start and again after Back ends, pops in
 * with an elastic scale on Success, and turns during the fixed updates of Success, Result and
 * RouletteUI.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;

public class CrownMover : MonoBehaviour {

	void Start () {

        gameObject.SetActive(false);

        StateManager.Back.OnEnd.Subscribe(_ => {
            gameObject.SetActive(false);
        });

        StateManager.Success.OnStart.Subscribe(_ => {
            gameObject.SetActive(true);
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, 1f).SetEase(Ease.OutElastic);
        });

        StateManager.Success.OnFixedUpdate.Subscribe(_ => {
            Move();
        });

        StateManager.Result.OnFixedUpdate.Subscribe(_ => {
            Move();
        });

        StateManager.RouletteUI.OnFixedUpdate.Subscribe(_ => {
            Move();
        });
    }

    void Move() {
        // Inside fixed-update callbacks, Time.deltaTime returns the fixed step, so the object
        // turns 90 degrees per second.
        transform.Rotate(0, 90 * Time.deltaTime, 0);
    }
}
