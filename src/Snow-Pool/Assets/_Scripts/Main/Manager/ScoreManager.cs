/*
 * Keeps the snowball mode's lasting statistics in PlayerPrefs and pushes changes through UniRx
 * subjects. At Start it hooks into GameRuleController. Per-match counters reset on CountDown, and
 * kills count only during Game. A match is scored when the player dies, placed behind the
 * surviving enemies, or wins, placed first. FinishGame then updates best placing, win count and
 * experience. Rank is recomputed from Exp on every read.
 */
using System;
using System.Linq;
using HyperCasual;
using UniRx;
using UnityEngine;

/// <summary>
/// 雪玉モードの成績 (段位、経験値、順位、キル数、雪玉の大きさ) PlayerPrefs に残す
/// </summary>
public class ScoreManager : SingletonMonoBehaviour<ScoreManager>
{
    // 段位ごとの累計必要経験値 (段位 0..18)
    public static readonly int[] totalRequireExp =
        { 20, 50, 90, 140, 200, 270, 350, 440, 540, 650, 770, 900, 1040, 1190, 1350, 1520, 1700, 1890, 2090 };

    private readonly Subject<int>   updateRank                = new Subject<int>();
    private readonly Subject<int>   updateTopCount            = new Subject<int>();
    private readonly Subject<int>   updateKillPerOneGame      = new Subject<int>();
    private readonly Subject<float> updateMaxSnowballSizeRate = new Subject<float>();

    public IObservable<int>   OnUpdateRank                => updateRank;
    public IObservable<int>   OnUpdateTopCount            => updateTopCount;
    public IObservable<int>   OnUpdateKillPerOneGame      => updateKillPerOneGame;
    public IObservable<float> OnUpdateMaxSnowballSizeRate => updateMaxSnowballSizeRate;

    public int Exp
    {
        get { return PlayerPrefs.GetInt("SnowballExp", 0); }
        private set { PlayerPrefs.SetInt("SnowballExp", value); }
    }

    public int Rank
    {
        get
        {
            // Rank is the number of thresholds reached, capped at the last index. Exp 60 passes 20
            // and 50 but not 90, giving rank 2; from 1890 Exp on, it stops at 18.
            var rank = 0;
            while (rank < totalRequireExp.Length - 1 && Exp >= totalRequireExp[rank]) rank++;
            return rank;
        }
    }

    // 前の試合の順位 (1 が優勝)
    public int playerOrder { get; private set; }

    // 最高順位 (0 はまだ記録なし)
    public int BestOrder => PlayerPrefs.GetInt("SnowballBestOrder", 0);

    public int TopCount => PlayerPrefs.GetInt("SnowballTopCount", 0);

    public int KillPerOneGame { get; private set; }

    public int TotalKillCount => PlayerPrefs.GetInt("SnowballTotalKill", 0);

    // 自分の大きさに対する、持った雪玉の大きさの最高記録
    public float MaxSnowballSizeRate
    {
        get { return PlayerPrefs.GetFloat("SnowballMaxSizeRate", 0f); }
        private set { PlayerPrefs.SetFloat("SnowballMaxSizeRate", value); }
    }

    private void Start()
    {
        var rule   = GameRuleController.Instance;
        var player = rule.Player;

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            // Reset when the countdown starts, so playerOrder stays 0 until the match is decided.
            KillPerOneGame = 0;
            playerOrder    = 0;
        }).AddTo(this);

        player.OnKillPlayer += _ =>
        {
            // Kills after the match is decided are not counted.
            if (!StateManager.Instance.NowStateIs(StateManager.Game)) return;
            KillPerOneGame++;
            PlayerPrefs.SetInt("SnowballTotalKill", TotalKillCount + 1);
            updateKillPerOneGame.OnNext(KillPerOneGame);
        };

        rule.OnDeadPlayer += dead =>
        {
            // Placing is 1 plus the enemies still alive: 2 survivors put the player 3rd.
            if (dead == player) FinishGame(1 + rule.ActiveEnemies.Count(e => !e.isDead));
        };
        rule.OnWonPlayer += _ => FinishGame(1);

        StateManager.Game.OnFixedUpdate.Subscribe(_ => UpdateSnowballSizeRate(player)).AddTo(this);
    }

    private void FinishGame(int order)
    {
        var prevRank = Rank;
        playerOrder = order;
        // 0 means no record yet, so the first result is always stored; a lower number is better.
        if (BestOrder == 0 || order < BestOrder) PlayerPrefs.SetInt("SnowballBestOrder", order);

        if (order == 1)
        {
            PlayerPrefs.SetInt("SnowballTopCount", TopCount + 1);
            // Subscribers get the new total, read back after the write.
            updateTopCount.OnNext(TopCount);
        }

        // 順位の経験値 (FinishScene と同じ)
        Exp += order == 1 ? 20 : order == 2 ? 15 : order == 3 ? 12 : 10;
        // Example: Exp 45 (rank 1) plus a 2nd place gives 60 (rank 2), so updateRank emits 2; a
        // result that stays inside one band emits nothing.
        if (Rank != prevRank) updateRank.OnNext(Rank);
    }

    // 0.1 刻みで記録を更新する
    private void UpdateSnowballSizeRate(BallHolderController player)
    {
        if (player.heldBall == null) return;

        // Ball size relative to the player's x scale: a ball of 1.5 on a scale of 1.2 gives 1.25.
        var rate = player.heldBall.Size / player.transform.localScale.x;
        // A record needs at least 0.1 more than the stored value and is then stored rounded down
        // to 0.1. With 1.2 stored, rate 1.25 is skipped and rate 1.37 stores 1.3.
        if (rate < MaxSnowballSizeRate + 0.1f) return;

        MaxSnowballSizeRate = Mathf.Floor(rate * 10f) / 10f;
        updateMaxSnowballSizeRate.OnNext(MaxSnowballSizeRate);
    }
}
