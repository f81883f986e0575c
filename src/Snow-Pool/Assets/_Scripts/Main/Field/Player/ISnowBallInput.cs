using UnityEngine;

/// <summary>
/// 雪玉を転がす向きの入力 (スワイプ、AI)
/// </summary>
public abstract class ISnowBallInput : MonoBehaviour
{
    public Vector3 Direction { get; protected set; }
}
