/*
 * Removes its own GameObject when Start runs, so the debug buttons and texts it references are
 * discarded as soon as the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;
using UniRx;

public class DebugUI : MonoBehaviour
{
    [SerializeField] private Button SnowballMotionButton;
    [SerializeField] private Text SnowballMotionText;

    [SerializeField] private Button StageShrinkModeButton;
    [SerializeField] private Text StageShrinkText;

    [SerializeField] private Button OpenRouletteButton;

    // Use this for initialization
    void Start()
    {
        Destroy(gameObject);
    }
}
