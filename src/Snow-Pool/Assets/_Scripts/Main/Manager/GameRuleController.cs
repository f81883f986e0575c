/*
 * Runs one snowball match through StateManager's states. Enemies are created at Start and again on
 * Back, placed and activated when CountDown starts, and their AI is stepped each physics frame
 * during Game, LosePlayer and Result. Deaths come in through OnDead. During Game, OnDead raises
 * OnDeadPlayer and moves to LosePlayer when the player falls, or to Success once every enemy is
 * dead. On Result the name tags are hidden and the Finish scene opens. ScoreManager scores the
 * match from the OnDeadPlayer and OnWonPlayer events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HyperCasual;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 雪玉モードの試合の進行
/// 敵を用意して動かし、落ちたプレイヤーを数えて、勝ち負けを決め、結果で Finish 画面を開く
/// </summary>
public class GameRuleController : SingletonMonoBehaviour<GameRuleController>
{
    [SerializeField] private int                  playerNum      = 6;
    [SerializeField] private BallHolderController enemyPrefab;
    [SerializeField] private float                spawnRadius    = 5f;
    // 敵は雪玉を enemyShootSize まで転がしてから、正面 (enemyAimAngle 度以内) に相手がいる時、物理フレームごとにこの確率で投げる
    [SerializeField] private float                enemyShootSize = 1.5f;
    [SerializeField] private float                enemyShootRate = 0.2f;
    [SerializeField] private float                enemyAimAngle  = 15f;
    [SerializeField] private List<NameAnchor>     nameAnchors     = new List<NameAnchor>();
    [SerializeField] private List<DirectionGuide> directionGuides = new List<DirectionGuide>();

    private readonly List<BallHolderController> enemies = new List<BallHolderController>();
    private BallHolderController player;

    // 自分を含めた人数
    public int PlayerNum => playerNum;

    public List<BallHolderController> ActiveEnemies => enemies;

    public BallHolderController Player
    {
        // Resolved on first use from PlayerStateController's object and cached.
        get { return player != null ? player : (player = PlayerStateController.Instance.GetComponent<BallHolderController>()); }
    }

    public event Action<BallHolderController> OnDeadPlayer;

    public event Action<BallHolderController> OnWonPlayer;

    private void Start()
    {
        Player.OnDead += () => OnDead(Player);

        StateManager.CountDown.OnStart.Subscribe(_ => PlaceEnemies()).AddTo(this);

        // 指を離すと雪玉を投げる
        StateManager.Game.OnUpdate.Subscribe(_ =>
        {
            if (Input.GetMouseButtonUp(0)) Player.Shoot();
        }).AddTo(this);

        // Enemies keep moving after the match is decided, while LosePlayer and Result are running.
        StateManager.Game.OnFixedUpdate
            .Merge(StateManager.LosePlayer.OnFixedUpdate)
            .Merge(StateManager.Result.OnFixedUpdate)
            .Subscribe(_ => DriveEnemies()).AddTo(this);

        StateManager.Game.OnFixedUpdate.Subscribe(_ => directionGuides.ForEach(g => g.UpdatePosition())).AddTo(this);
        // 矢印は試合の間だけ (画面の外へ)、名前は結果の画面が開くまで
        StateManager.Game.OnEnd.Subscribe(_ => directionGuides.ForEach(g => g.transform.position = Vector3.one * -10000f)).AddTo(this);

        StateManager.Result.OnStart.Subscribe(_ =>
        {
            nameAnchors.ForEach(a => a.gameObject.SetActive(false));
            SceneManager.instance.ChangeTo(SceneManager.SceneName.Finish);
        }).AddTo(this);

        // タイトルに戻ったら次の試合の敵を用意する
        StateManager.Back.OnStart.Subscribe(_ => SpawnEnemies()).AddTo(this);
        // Makes the enemies for the first match; each Back destroys these and makes a fresh set.
        SpawnEnemies();
    }

    private void SpawnEnemies()
    {
        foreach (var enemy in enemies)
        {
            // The null check skips enemies that were already destroyed elsewhere.
            if (enemy != null) Destroy(enemy.gameObject);
        }
        enemies.Clear();

        // One name per enemy: playerNum 6 gives 5 enemies and 5 names.
        var names = NameCreater.GetName(playerNum - 1, Random.Range(1, 4));
        for (var i = 0; i < playerNum - 1; i++)
        {
            var enemy = Instantiate(enemyPrefab, transform);
            // Kept kinematic until PlaceEnemies, so spawned enemies stay put before the countdown.
            enemy.GetComponent<Rigidbody>().isKinematic = true;
            PlaceOnField(enemy, i);
            enemy.PlayerName = names[i];
            // An enemy's rank is the player's rank plus -2 to 2 (Random.Range's integer maximum is
            // excluded), floored at 0. A player rank of 1 gives 0 to 3.
            enemy.Rank       = Mathf.Max(0, ScoreManager.Instance.Rank + Random.Range(-2, 3));
            // The loop variable is declared inside the loop, so each handler reports its own
            // enemy.
            enemy.OnDead    += () => OnDead(enemy);
            enemies.Add(enemy);
        }
    }

    // 敵をフィールドの円周上に並べる (プレイヤーは中央)、みんな止まった状態で始める
    private void PlaceEnemies()
    {
        Player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        for (var i = 0; i < enemies.Count; i++)
        {
            var enemy = enemies[i];
            enemy.transform.SetParent(transform);
            enemy.gameObject.SetActive(true);
            PlaceOnField(enemy, i);
            var rigid = enemy.GetComponent<Rigidbody>();
            rigid.isKinematic = false;
            rigid.velocity    = Vector3.zero;
            enemy.SetSnowBall();
        }

        // Name anchors go to the player first, then to enemies in list order; anchors beyond the
        // number of players are left as they are.
        var all = new List<BallHolderController> { Player };
        all.AddRange(enemies);
        for (var i = 0; i < nameAnchors.Count && i < all.Count; i++)
        {
            nameAnchors[i].gameObject.SetActive(true);
            nameAnchors[i].SetPlayer(all[i]);
        }
        // Guides point at enemies only, each tinted with that enemy's mColor.
        for (var i = 0; i < directionGuides.Count && i < enemies.Count; i++) directionGuides[i].Init(enemies[i], enemies[i].mColor);
    }

    private void PlaceOnField(BallHolderController enemy, int index)
    {
        enemy.initAttitude();
        // Enemy i sits at 360*(i+1)/playerNum degrees on a circle of spawnRadius, facing the
        // origin. With 6 players, enemies stand at 60, 120, 180, 240 and 300 degrees, and the spot
        // straight ahead stays free.
        enemy.transform.position = Quaternion.Euler(0f, 360f * (index + 1) / playerNum, 0f) * Vector3.forward * spawnRadius;
        enemy.transform.rotation = Quaternion.LookRotation(-enemy.transform.position);
    }

    private void DriveEnemies()
    {
        foreach (var enemy in enemies)
        {
            // Dead or inactive enemies are neither stepped nor allowed to shoot.
            if (enemy.isDead || !enemy.gameObject.activeInHierarchy) continue;

            enemy._FixedUpdate();
            // An enemy shoots only with a held ball of at least enemyShootSize and a target inside
            // the cone. With rate 0.2, an enemy that keeps aiming shoots after 5 physics steps on
            // average.
            if (enemy.heldBall != null && enemy.heldBall.Size >= enemyShootSize && Aims(enemy) && Random.value < enemyShootRate) enemy.Shoot();
        }
    }

    // 水平に見て正面に生きている相手がいる
    private bool Aims(BallHolderController shooter)
    {
        // Both vectors drop y, so height does not affect the angle. A target 10 ahead and 2 to the
        // side is about 11.3 degrees off, inside the 15 degree cone.
        var forward = Vector3.Scale(shooter.transform.forward, new Vector3(1, 0, 1));
        // The player is included, so enemies aim at the player as well as at each other.
        return enemies.Concat(new[] { Player }).Any(p => p != shooter && !p.isDead &&
            Vector3.Angle(forward, Vector3.Scale(p.transform.position - shooter.transform.position, new Vector3(1, 0, 1))) < enemyAimAngle);
    }

    private void OnDead(BallHolderController dead)
    {
        // Deaths outside Game, such as during LosePlayer or Result, raise no event and change no
        // state.
        if (!StateManager.Instance.NowStateIs(StateManager.Game)) return;

        if (OnDeadPlayer != null) OnDeadPlayer.Invoke(dead);

        if (dead == Player)
        {
            StateManager.Instance.ShiftTo(StateManager.LosePlayer);
        }
        else if (!Player.isDead && enemies.All(e => e.isDead))
        {
            // Success needs the player alive and every enemy dead. A death that leaves another
            // enemy alive only raises OnDeadPlayer.
            if (OnWonPlayer != null) OnWonPlayer.Invoke(Player);
            StateManager.Instance.ShiftTo(StateManager.Success);
        }
    }
}
