/*
 * Flies a UI element like a particle: it jumps to a start point, eases out to a random spot within
 * startCircleDistance of it in 0.35 s, then moves to the goal in 0.25 s, raises OnComplete and
 * destroys its own GameObject. Play uses world positions, PlayLocal local ones.
 */
using System;
using UnityEngine;
using DG.Tweening;

/*!
	スターアニメーションコンポーネント
	UIをパーティクルのように飛ばすコンポーネント
*/
public class StarAnimation : MonoBehaviour
{
	[SerializeField] private float startCircleDistance = 100f;

	public event Action OnComplete;

	public void Play(Vector3 start, Vector3 goal)
	{
		transform.position = start;
		var dist = UnityEngine.Random.insideUnitCircle * startCircleDistance;

		transform.DOMove(start + new Vector3(dist.x, dist.y), 0.35f)
			.SetEase(Ease.OutQuint)
			.OnComplete(() =>
			{
				transform.DOMove(goal, 0.25f)
					.OnComplete(() =>
					{
						OnComplete?.Invoke();
						Destroy(gameObject);
					});
			});
	}

	public void PlayLocal(Vector3 start, Vector3 goal)
	{
		transform.localPosition = start;
		var dist = UnityEngine.Random.insideUnitCircle * startCircleDistance;

		// SetRelative adds the random offset to the local start position, mirroring start + dist
		// in Play.
		transform.DOLocalMove(new Vector3(dist.x, dist.y), 0.35f)
			.SetRelative()
			.SetEase(Ease.OutQuint)
			.OnComplete(() =>
			{
				transform.DOLocalMove(goal, 0.25f)
					.OnComplete(() =>
					{
						OnComplete?.Invoke();
						Destroy(gameObject);
					});
			});
	}
}
