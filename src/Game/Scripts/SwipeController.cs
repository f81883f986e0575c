/*
 * Turns mouse drags into a steering Direction on the ground plane by adding each frame's pointer
 * movement, with screen up mapped to world forward, until release resets it to zero.
 */
using UnityEngine;
using UniRx.Triggers;
using HyperCasual.Core;
using HyperCasual.Gameplay;

public class SwipeController : ISnowBallInput
{
	[SerializeField] float sensitivity = 0.01f;

	Vector3 prevPos, currentPos;

	void Update()
	{
		UpdateMousePosition();
		UpdateController();
	}

	void UpdateMousePosition()
	{
		var pushed = Input.GetMouseButtonDown(0);
		var held = Input.GetMouseButton(0);
		var released = Input.GetMouseButtonUp(0);

		if (pushed)
		{
			currentPos = Input.mousePosition;
			prevPos = currentPos;
		}

		if (held)
		{
			prevPos = currentPos;
			currentPos = Input.mousePosition;
		}

		if (released)
		{
			prevPos = currentPos;
			Direction = Vector3.zero;
		}
	}

	void UpdateController()
	{
		var dist = currentPos - prevPos;
		dist.z = dist.y;
		dist.y = 0;

		// Direction keeps accumulating while the button is held; with sensitivity 0.01, dragging
		// 100 pixels right adds 1 to x.
		Direction += dist * sensitivity;
	}
}
