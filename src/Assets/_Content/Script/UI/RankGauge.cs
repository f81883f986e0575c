/*
 * Animates the held experience value and rank toward a new total, starting from the ScoreManager
 * values read at Start. The object hides at CountDown and shows again at Result.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;

public class RankGauge : SingletonMonoBehaviour<RankGauge>
{
    [SerializeField]
    private Image rankIcon;
    [SerializeField]
    private Image gauge;
    [SerializeField]
    private Text  nowExpText;
    [SerializeField]
    private Text  requreExpText;

    private int   rank;

    private float currentExp;

    private void Start()
    {
        currentExp = ScoreManager.Instance.Exp;
        Init();

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });
        StateManager.Result.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });
    }

    void Init()
    {
        rank = ScoreManager.Instance.Rank;
    }

    public void OnUpdateView(int next)
    {
        StartCoroutine(UpdateGauge(next));
    }

    /// <summary>
    /// Each frame adds 40% of the current rank's span per second. For example, totals of 100 and
    /// 200 give 40 exp per second. Crossing the rank's total advances rank and reloads both bounds.
    /// </summary>
    IEnumerator UpdateGauge(int nextExp)
    {
        int req    = ScoreManager.totalRequireExp[rank];
        // Rank 0 measures its span from 0.
        int minReq = rank - 1 >= 0 ? ScoreManager.totalRequireExp[rank - 1] : 0;

        while (currentExp < nextExp)
        {
            currentExp += Time.deltaTime * (req - minReq) * 0.4f;
            if (currentExp >= req)
            {
                rank += 1;
                req    = ScoreManager.totalRequireExp[rank];
                minReq = ScoreManager.totalRequireExp[rank - 1];
            }

            yield return null;
        }
    }
}
