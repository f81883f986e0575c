using System;
using System.Linq;
using HyperCasual;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The happy (snowball) round and its achievements.</summary>
public class HappyTests
{
	static GameRuleController Rule => GameRuleController.Instance;
	static BallHolderController Me => Rule.Player;
	static bool Now(StateManager.State state) => StateManager.Instance.NowStateIs(state);

	/// <summary>
	/// Steps in 0.1 s frames until the state is reached or the seconds run out, then asserts the
	/// state. The returned log lets callers look for "[vibrate]" printed meanwhile.
	/// </summary>
	static string Until(StateManager.State state, float seconds = 15)
	{
		var log = "";
		for (float t = 0; t < seconds && !Now(state); t += 0.1f) log += Play.Do("wait 0.1");
		Assert.True(Now(state), "not in " + state.Name);
		return log;
	}

	// the happy mode chosen on the title, then the start button (the start tips panel comes first while ads are on)
	static void StartHappy(bool fresh = true)
	{
		// With fresh false, the running game and its saved data stay, so the caller must have
		// called Play.Start before.
		if (fresh) Play.Start();
		Play.Do("send Canvas/Title ChangeMode 2", "send Canvas/Title OnStartGameButtonClick", "send Canvas/Title OnPanelStartGame");
	}

	// over the dead area, beside the field: the body falls into it
	static void Drop(BallHolderController p) => p.transform.position = new Vector3(0, 0, 30);

	/// <summary>
	/// The at and target points must differ, or LookRotation gets a zero vector.
	/// </summary>
	static void Face(BallHolderController p, Vector3 at, Vector3 target)
	{
		p.transform.position = at;
		p.transform.rotation = Quaternion.LookRotation(target - at);
	}

	[Fact]
	public void HappyMatchIsPlayedFromTheTitleToTheFinishAndBack()
	{
		StartHappy();
		var screen = Play.Do("wait 0.2", "screen");
		Assert.DoesNotContain("开始游戏", screen);
		Assert.Contains("匹配中", screen);
		Assert.Contains(Me.PlayerName + " 已加入", screen);               // MatchingUI: the player first, then the enemies
		Assert.Equal(Rule.PlayerNum - 1, Rule.ActiveEnemies.Count);
		for (float t = 0; t < 8 && !screen.Contains(Rule.ActiveEnemies.Last().PlayerName + " 已加入"); t += 0.1f) screen = Play.Do("wait 0.1", "screen");
		// Split gives one piece more than the number of separators. With 5 players there are 6
		// pieces.
		Assert.Equal(Rule.PlayerNum, screen.Split("已加入").Length - 1);
		Until(StateManager.CountDown);
		Assert.Contains("准备", Play.Screen());
		Play.Do("key X");                                               // DebugController: no way from the count down to the title,
		Assert.True(Now(StateManager.CountDown));
		screen = Play.Do("key Z", "screen");                            // but straight into the game
		Assert.True(Now(StateManager.Game));
		Assert.Contains("开始！", screen);
		Assert.Contains("\"" + Me.PlayerName + "\"", screen);             // NameAnchor over the player
		Assert.Contains("\"" + Rule.ActiveEnemies[0].PlayerName + "\"", screen);

		// swipe: the arrow shows the way, the player rolls and the ball grows; letting go shoots it
		Play.Do("wait 0.6");                                            // the ball comes half a second after the count down began
		// Kept because Me.heldBall becomes null once the ball is released.
		var ball = Me.heldBall;
		float size = ball.Size;
		Vector3 from = Me.transform.position;
		var cam = GameObject.Find("HappyCamera").transform;
		// This is the camera's offset from the player. It must stay within 0.01 after the move.
		Vector3 view = cam.position - from;
		Play.Do("touch 540 900", "drag 560 1000", "wait 0.3");
		Assert.NotEqual(Vector3.zero, GameObject.Find("HappyCanvas/Swipe/Rig/Arrow").transform.localPosition);
		Assert.True(Vector3.Distance(from, Me.transform.position) > 0.3f && ball.Size > size);
		Assert.True(Vector3.Distance(cam.position - Me.transform.position, view) < 0.01f);   // CameraRig follows the player
		Play.Do("release");
		Assert.Null(Me.heldBall);
		Vector3 shotAt = ball.transform.position;
		size = ball.Size;
		Play.Do("wait 0.2");
		Assert.True(ball.Size > size && Vector3.Distance(shotAt, ball.transform.position) > 1);

		// the player falls into the dead area: lost, the Finish screen shows the order
		Drop(Me);
		Assert.Contains("[vibrate]", Until(StateManager.LosePlayer, 3));
		Until(StateManager.Result, 2);
		int order = ScoreManager.Instance.playerOrder;
		// The order is 1 plus the enemies still alive when the player fell. With 2 alive the
		// player is 3rd.
		Assert.Equal(1 + Rule.ActiveEnemies.Count(e => !e.isDead), order);
		// happyRank counts from 0.
		Assert.Equal(order, GameCtrl.instance.happyRank + 1);
		screen = Play.Do("wait 1", "screen");
		Assert.Contains($"第{order}名", screen);
		Assert.DoesNotContain("HappyNames", screen);                   // the Finish screen covers the field's labels

		Play.Do("send Canvas/Finish ChangeToTitle 1", "wait 1");
		Assert.True(Now(StateManager.Title));
		screen = Play.Screen();
		Assert.Contains("开始游戏", screen);
		Assert.DoesNotContain("HappyNames", screen);                   // no name labels left
		Assert.Equal(new Vector3(0, 5, -9), cam.position);               // the title view again
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ThePlayerWinsWhenAllEnemiesAreDown()
	{
		Play.Start();
		// Set after Play.Start, which rebuilds the scene, and before the start, so the matching
		// screen is skipped.
		SettingManager.Instance.EnableMatchingUI = false;
		StartHappy(false);
		Assert.True(Now(StateManager.CountDown));                        // no matching screen
		BallHolderController winner = null;
		Until(StateManager.Game);
		Rule.OnWonPlayer += p => winner = p;
		foreach (var e in Rule.ActiveEnemies) Drop(e);
		// In the C# literal "\\n" is a backslash and an n, as the screen dump writes a line break
		// inside a label.
		Assert.Contains("▲\\n" + Rule.ActiveEnemies[0].PlayerName, Play.Do("wait 0.1", "screen"));   // DirectionGuide points off the screen
		Until(StateManager.Success, 3);
		Assert.Same(Me, winner);
		var screen = Play.Do("wait 0.2", "screen");                   // the header fades in
		Assert.Contains("胜利！", screen);
		Assert.DoesNotContain("▲", screen);
		Assert.True(Me.transform.Find("Crown").gameObject.activeSelf);
		var score = ScoreManager.Instance;
		// First place gives 20 exp.
		Assert.Equal((1, 1, 1, 20), (score.playerOrder, score.BestOrder, score.TopCount, score.Exp));
		Assert.Equal(0, GameCtrl.instance.happyRank);
		// the first place's achievement: once, with its popup and its skin
		Assert.Contains("达成成就：获得第一名", Play.Do("wait 0.1", "screen"));
		Assert.Equal(1, PlayerPrefs.GetInt("UnLockSkin5"));
		Until(StateManager.Result, 4);
		Assert.Contains("第1名", Play.Do("wait 1", "screen"));
		Play.Do("send Canvas/Finish ChangeToTitle 1", "wait 3");

		// the next match lost: the best order and the top count stay, the exp of the order is added
		StartHappy(false);
		Until(StateManager.Game);
		Drop(Me);
		Until(StateManager.Result, 4);
		Assert.Equal((1, 1), (score.BestOrder, score.TopCount));
		// Exp by order: 2nd adds 15, 3rd adds 12, any other adds 10. A third place gives 20 + 12 =
		// 32.
		Assert.Equal(20 + (score.playerOrder == 2 ? 15 : score.playerOrder == 3 ? 12 : 10), score.Exp);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void SnowballsPushPlayersAndCrashEachOther()
	{
		StartHappy();
		Until(StateManager.Game);
		var e = Rule.ActiveEnemies;
		// This needs at least 5 enemies. Two are dropped so fewer bodies take part.
		Drop(e[3]); Drop(e[4]);
		Vector3 me = Me.transform.position, fwd = Me.transform.forward;

		// two shot balls meet: both crash, nobody is pushed
		Face(e[0], new Vector3(-3, 0, 2), new Vector3(3, 0, 2));
		Face(e[1], new Vector3(3, 0, 2), new Vector3(-3, 0, 2));
		// One frame lets each held ball move to its holder, so the re-aim below uses their real
		// positions.
		Play.Do("wait 0.01");                                           // the balls follow their holders
		Face(e[0], e[0].transform.position, e[1].transform.position);
		Face(e[1], e[1].transform.position, e[0].transform.position);
		var balls = new[] { e[0].heldBall, e[1].heldBall };
		int crashes = 0;
		e[0].OnHitSnowballToSnowball += () => crashes++;
		e[1].OnHitSnowballToSnowball += () => crashes++;
		// Both handlers add to crashes, so 2 means each holder reported the crash once.
		e[0].Shoot(); e[1].Shoot();
		Play.Do("wait 0.3");
		Assert.Equal(2, crashes);
		Assert.All(balls, b => Assert.False(b.gameObject.activeSelf));
		// Only horizontal speed is checked, since gravity may still move them on y.
		Assert.All(new[] { e[0], e[1] }, p => Assert.True(Vector3.Scale(p.GetComponent<Rigidbody>().velocity, new Vector3(1, 0, 1)).magnitude < 0.1f));
		Face(e[0], new Vector3(-4, 0, -4), new Vector3(-8, 0, -8)); Face(e[1], new Vector3(-4, 0, 4), new Vector3(-8, 0, 8));   // out of the way, facing away: no aim at the player

		// the player's shot blows an enemy away (blow effect); its fall is the player's kill
		Face(e[2], me + fwd * 4, me + fwd * 8);
		e[2].Shoot();                                                   // away from the player: its hands are empty
		Play.Do("touch 540 900", "release", "wait 0.4");                // letting go shoots
		Assert.True(e[2].GetComponent<Rigidbody>().velocity.magnitude > 5);
		Assert.Same(Me, e[2].lastBlowPlayer);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ParticleForPool>(), p => p.name.StartsWith("BlowEffect") && p.gameObject.activeSelf);
		Play.Do("wait 2");
		Assert.True(e[2].isDead);
		Assert.Equal((1, 1, 1), (ScoreManager.Instance.KillPerOneGame, ScoreManager.Instance.TotalKillCount, Me.killCount));
		Assert.True(Now(StateManager.Game));

		// players that touch push each other apart; the ground's friction stops the bumped player on the field
		me = Me.transform.position;
		// At 0.8 units the bodies overlap, so the player is pushed to −x and the enemy to +x.
		Face(e[1], me + Vector3.right * 0.8f, me);
		Play.Do("wait 0.05");
		var body = Me.GetComponent<Rigidbody>();
		Assert.True(body.velocity.x < -1 && e[1].GetComponent<Rigidbody>().velocity.x > 1);
		Face(e[1], new Vector3(-4, 0, 4), new Vector3(-8, 0, 8));
		Play.Do("wait 2");
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.True(Mathf.Abs(Me.transform.position.x) < 9 && Mathf.Abs(Me.transform.position.z) < 9 && !Me.isDead);
	}

	[Fact]
	public void ALifeRescuesTheFallenPlayerOnce()
	{
		Play.Start();
		// SuperStart gives one extra life through the reward ad.
		Play.Do("send Canvas/Title ChangeMode 2", "send Canvas/Title SuperStart", "wait 0.1");   // reward ad: one more life
		Assert.Equal(1, Me.LifeCount);
		Until(StateManager.Game);
		var e = Rule.ActiveEnemies;
		for (int i = 1; i < e.Count; i++) Drop(e[i]);                   // one enemy is left: it can't win the match for the player
		// an enemy's shot in the back pushes the player off (vibration) and breaks its ball
		Vector3 me = Me.transform.position = 4 * Me.transform.forward;   // nearer the edge: the ground's friction stops a slide
		Face(e[0], me - 3 * Me.transform.forward, me);
		Play.Do("wait 0.01");
		Face(e[0], e[0].transform.position, me);
		e[0].Shoot();
		Assert.Contains("[vibrate]", Play.Do("wait 0.3"));
		Assert.True(Me.GetComponent<Rigidbody>().velocity.magnitude > 5);
		Assert.Same(e[0], Me.lastBlowPlayer);
		Assert.Null(Me.heldBall);
		Vector3? landed = null;
		void Wait(float seconds)                                       // the last enemy held away from the landing, on the field, aiming away
		{
			// Stops early once a landing is recorded, and puts e[0] back in place every 0.1 s.
			for (float t = 0; t < seconds && landed == null; t += 0.1f) { Face(e[0], new Vector3(-4, 0, 4), new Vector3(-8, 0, 8)); Play.Do("wait 0.1"); }
		}
		Wait(2);
		Assert.True(Me.transform.Find("RescueArm").gameObject.activeSelf);   // lifted back to the field
		Assert.Equal(0, Me.LifeCount);
		Assert.False(Me.isDead);
		// Subscribed only after the rescue, so that only the landing after the rescue counts. The
		// ?? keeps the first landing.
		Me.OnLanding += () => landed = landed ?? Me.transform.position;
		Wait(5);
		// A comparison with a null magnitude is false, so the assert fails if the player never
		// landed.
		Assert.True(landed?.magnitude < 0.1f, "back on the field: " + landed);
		Assert.False(Me.transform.Find("RescueArm").gameObject.activeSelf);
		Drop(Me);
		Until(StateManager.LosePlayer, 3);
		Assert.True(Me.isDead);
	}

	[Fact]
	public void RankFollowsTheTotalExp()
	{
		Play.Start();
		var score = ScoreManager.Instance;
		// Rank thresholds: 20 exp gives rank 1, 90 gives 3, 1890 gives 18, and the rank stays 18
		// above that.
		foreach (var (exp, rank) in new[] { (0, 0), (19, 0), (20, 1), (89, 2), (90, 3), (1889, 17), (1890, 18), (99999, 18) })
		{
			PlayerPrefs.SetInt("SnowballExp", exp);
			Assert.Equal(rank, score.Rank);
		}
		// a win over a threshold: the rank stream and the silver rank's achievement with its skin
		PlayerPrefs.SetInt("SnowballExp", 85);
		int updated = -1;
		score.OnUpdateRank.Subscribe(r => updated = r);
		StartHappy(false);
		Until(StateManager.Game);
		Assert.Equal(2, Me.Rank);
		foreach (var e in Rule.ActiveEnemies) Drop(e);
		Until(StateManager.Success, 3);
		Assert.Equal(3, updated);
		Assert.Equal(1, PlayerPrefs.GetInt("UnLockSkin3"));
	}

	[Fact]
	public void AchievementsAreReachedOnceWithTheirPopup()
	{
		Play.Start();
		Assert.DoesNotContain("达成成就", Play.Screen());
		// logged in yesterday too: two login days
		PlayerPrefs.SetInt("UserLastLoginDay", (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay) - 1);
		Play.Restart();
		Assert.Contains("达成成就：连续2天登录", Play.Screen());
		Play.Restart();
		// A second start on the same day shows the popup no more.
		Assert.DoesNotContain("连续2天登录", Play.Screen());

		// a ball rolled to twice the player's size
		StartHappy(false);
		Until(StateManager.Game);
		// A long drag held for 2 s gives the ball time to grow.
		Play.Do("touch 540 900", "drag 540 1500", "wait 2", "release");
		Assert.True(ScoreManager.Instance.MaxSnowballSizeRate >= 2, "rate " + ScoreManager.Instance.MaxSnowballSizeRate);
		Assert.Contains("达成成就：制作比自身大2倍的雪球", Play.Screen());
		Assert.DoesNotContain("2倍", Play.Do("wait 2.5", "screen"));    // the popup closes
	}
}
