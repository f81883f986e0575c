/*
 * Draws the input Direction as an arrow, rotating the rig to its angle and pushing the arrow out
 * half the rig width per unit of magnitude.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx.Triggers;

public class SwipeControllerView : MonoBehaviour
{
	[SerializeField] ISnowBallInput input;
	[SerializeField] RectTransform arrawRig;
	[SerializeField] RectTransform arraw;

	void Update()
	{
		var dir = input.Direction;
		var angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;
		var len = dir.magnitude * arrawRig.rect.width * 0.5f;

		// A zero Direction points the arrow straight up with no length.
		if (dir.magnitude <= 0f) {
			angle = 90;
			len = 0;
		}

		arrawRig.rotation = Quaternion.Euler(0, 0, angle);
		arraw.localPosition = new Vector3(len, 0, 0);
	}
}
