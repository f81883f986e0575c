/*
 * Shows the success screen while the Success state runs: confetti plays and the header fades in
 * while shrinking from triple size over 0.4 seconds. Ending Success hides the screen, and entering
 * Title stops the confetti.
 */
using System;
using UnityEngine;
using UniRx;
using HyperCasual;
using DG.Tweening;

public class SuccessUI : MonoBehaviour
{
	[SerializeField] ParticleSystem Confetti;
	[SerializeField] CanvasGroup HeaderCanvasGroup;
	[SerializeField] Transform HeaderTransform;

	private void Start()
	{
		gameObject.SetActive(false);

		StateManager.Success.OnStart.Subscribe(_ =>
		{
			Confetti.Play();
			gameObject.SetActive(true);

			HeaderCanvasGroup.alpha = 0f;
			HeaderTransform.localScale = Vector3.one * 3;

			HeaderCanvasGroup.DOFade(1, 0.4f).SetEase(Ease.OutCubic);
			HeaderTransform.DOScale(1, 0.4f).SetEase(Ease.OutQuad);
		});

		// Separately from the display subscription, this moves to Result three seconds after each
		// Success start.
		StateManager.Success.OnStart.Delay(TimeSpan.FromSeconds(3))
			   .Subscribe(_ =>SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Result));

		StateManager.Success.OnEnd.Subscribe(_ => gameObject.SetActive(false));

		StateManager.Title.OnStart.Subscribe(_ => {
			Confetti.Stop();
		});
	}
}
