/*
 * Drives the player's controller across game states. Physics stays off until CountDown, when the
 * player is moved under GameRuleController and given its snowball. Its physics step runs only in
 * Game fixed updates, and Back resets it and freezes it again. Awake also maps the controller's
 * jump, hit and death events to vibrations, and ChangeSkin swaps the attached Model.
 */
using UniRx;
using UnityEngine;

[RequireComponent(typeof(BallHolderController))]
public class PlayerStateController : HyperCasual.SingletonMonoBehaviour<PlayerStateController>
{
    private BallHolderController player;
    private Model skinModel;

    private void Awake()
    {
        player = GetComponent<BallHolderController>();
        // Kinematic until CountDown, so the player is not moved by physics before the match
        // begins.
        player.GetComponent<Rigidbody>().isKinematic = true;

        // 試合前に username を更新
        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            player.Rank = ScoreManager.Instance.Rank;
            // Fills a name only when none is set. Random.Range with ints excludes the upper bound,
            // so the number runs from 1 to 999.
            if (string.IsNullOrEmpty(player.PlayerName)) player.PlayerName = $"玩家 {Random.Range(1, 1000)}";
        });

        // ゲーム開始前に、コントローラを GameRuleController へ移す
        // また、物理挙動を許可する
        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            transform.SetParent(GameRuleController.Instance.transform);
            player.GetComponent<Rigidbody>().isKinematic = false;
            player.initAttitude();

            // 雪玉をスーツに
            player.SetSnowBall();
        });

        StateManager.Game.OnFixedUpdate.Subscribe(_ =>
        {
            player._FixedUpdate();
        });

        StateManager.Result.OnEnd.Subscribe(_ =>
        {
            player.LifeCount = 0;
        });

        StateManager.Back.OnEnd.Subscribe(_ =>
        {
            player.initAttitude();
            player.GetComponent<Rigidbody>().isKinematic = true;
        });

        player.OnJumping += dir =>
        {
            var mag = dir.magnitude;
            // Vibration strength depends on force magnitude: above 3000 is heavy, above 1500 is
            // medium, and anything else is light. For example, 2000 gives medium.
            if(mag > 3000f)
            {
                // 強い振動
                HyperCasual.SettingsObject<HyperCasual.Vibration.VibrationManager>.Instance
                    .Vibrate(HyperCasual.Vibration.VibrationManager.VibrationType.ImpactHeavy);
            }
            else if(mag > 1500f)
            {
                // 中くらいの振動
                HyperCasual.SettingsObject<HyperCasual.Vibration.VibrationManager>.Instance
                    .Vibrate(HyperCasual.Vibration.VibrationManager.VibrationType.ImpactMedium);
            }
            else
            {
                // 小さい振動
                HyperCasual.SettingsObject<HyperCasual.Vibration.VibrationManager>.Instance
                    .Vibrate(HyperCasual.Vibration.VibrationManager.VibrationType.ImpactLight);
            }
        };

        player.OnHitSnowballToPlayer += () =>
        {
            // 強い振動
            HyperCasual.SettingsObject<HyperCasual.Vibration.VibrationManager>.Instance
                .Vibrate(HyperCasual.Vibration.VibrationManager.VibrationType.ImpactHeavy);
        };

        player.OnHitSnowballToSnowball += () =>
        {
            // 小さい振動
            HyperCasual.SettingsObject<HyperCasual.Vibration.VibrationManager>.Instance
                .Vibrate(HyperCasual.Vibration.VibrationManager.VibrationType.ImpactLight);
        };

        player.OnDead += () =>
        {
            HyperCasual.SettingsObject<HyperCasual.Vibration.VibrationManager>.Instance
                .Vibrate(HyperCasual.Vibration.VibrationManager.VibrationType.NotificationFailure);
        };
    }

    public void ChangeSkin(Model newModel)
    {
        // もしもすでにスキン登録されてるなら、新しいスキンで上書きをかける
        if (skinModel != null) Destroy(skinModel.gameObject);

        skinModel = newModel;
        skinModel.RegisterController(player);
    }
}
