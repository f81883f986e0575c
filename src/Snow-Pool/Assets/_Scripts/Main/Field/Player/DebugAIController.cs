/*
 * Supplies a small diagonal input direction that turns one degree about the vertical axis on each
 * Update.
 */
using UnityEngine;

public class DebugAIController : ISnowBallInput{
    private void Start() {
        Direction = Vector3.one * 0.05f;
    }

    private void Update() {
        Direction = Quaternion.Euler(0f, 1f, 0f) * Direction;
    }
}
