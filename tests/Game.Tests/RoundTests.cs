using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The normal and shoot rounds from the Title to the Finish screen, the in-round ad buttons and the rate prompt.</summary>
public class RoundTests
{
	/// <summary>
	/// The player is always first in ListPlayers.
	/// </summary>
	static Player Me => GameCtrl.ListPlayers[0];
	/// <summary>
	/// NPCParentTran[0] holds the free NPCs, and gathered ones move under NPCParentTran[1].
	/// </summary>
	static Transform Free => GameCtrl.instance.NPCParentTran[0];

	// The Title's start, then the 3-2-1 (0.5 s to change screens, 0.5 s, three 1 s counts): the clock runs.
	static void StartRound(string start)
	{
		Play.Do("send Canvas/Title " + start, "wait 4.5");
		Assert.True(GameCtrl.isStart);
	}

	// The clock's own seconds left: the round ends after them (and 0.5 s to change screens).
	static void EndRoundAfter(int seconds)
	{
		// GameTime is private and static, so it is set by reflection. The wait of seconds + 2
		// covers the 0.5 s screen change with room to spare.
		typeof(GameScene).GetField("GameTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, seconds);
		Play.Do("wait " + (seconds + 2));
		Assert.Contains(SceneManager.SceneName.Finish, SceneManager.SceneList);
	}

	[Fact]
	public void NormalRoundFromTheStartButtonToTheFinishScreen()
	{
		Play.Start();
		Play.Do("send Canvas/Title OnStartGameButtonClick");
		Assert.Contains("直接开始", Play.Screen());                // ads are open: the start tips panel
		Play.Do("send Canvas/Title OnPanelStartGame", "wait 1");
		var screen = Play.Screen();
		Assert.Contains("Time \"02:00\"", screen);
		// The indentation matches the nesting of the screen dump.
		Assert.Contains("StartCount\n      3 \"3\"", screen);
		Assert.InRange(Object.FindObjectsOfType<NPC>(true).Length, 20, 46);   // 40, but for those born in (or pushed into) a building (often 4, at times over 10), and the opponents' bonus when the player gathers one
		Play.Do("wait 3.5");
		Assert.Contains("Time \"01:59\"", Play.Screen());
		Assert.Contains(GameScene.instance.ArrayArrow, a => a.gameObject.activeSelf);                  // opponents off the screen: their arrows at its edge
		Assert.All(GameScene.instance.ArrayArrow.Where(a => a.gameObject.activeSelf), a => Assert.True(Mathf.Abs(a.localPosition.x) <= Screen.width / 2f && Mathf.Abs(a.localPosition.y) <= Screen.height / 2f, a.localPosition.ToString()));

		var from = Me.transform.position;
		foreach (var n in Object.FindObjectsOfType<NPC>())            // none in the way east (the body would push them on to the wall)
			if (n.transform.position.x > from.x - 1 && Mathf.Abs(n.transform.position.z - from.z) < 2) n.transform.position -= Vector3.right * (n.transform.position.x - from.x + 2) * 2;
		Play.Do("touch 540 960", "drag 740 960", "wait 1");
		// One second of drag at 3 units a second.
		Assert.InRange(Me.transform.position.x - from.x, 2.5f, 3.5f);   // 3 a second, to the right
		Play.Do("wait 6");
		Assert.InRange(Me.transform.position.x, 19f, 19.5f);           // the east wall (20 - 0.5) stops the body
		Assert.Equal("ApcShader/OcclusionTransparent", GameCtrl.instance.MapObj.transform.Find("WallE").GetComponent<Renderer>().material.shader.name);
		Play.Do("release", "wait 1.5");
		Assert.Equal(Vector3.zero, Me.PlayerRig.velocity);               // stopped (its NPCs may still jostle it)
		Assert.DoesNotContain("按住屏幕并拖动来移动", Play.Screen());   // the hint faded with the first move

		Me.PlayerScore = 30;
		Play.Do("wait 0.3");
		Assert.Contains("No1 \"1." + Me.mName.text + "：30\"", Play.Screen());
		Assert.Same(Me.mName.transform, GameScene.instance.HatTran.parent);   // the crown
		Assert.DoesNotContain("Mine", Play.Screen());

		// About 9.8 s of the 120 s clock have passed (1 + 3.5 + 1 + 6 + 1.5 + 0.3). 112 s more
		// passes 0 and the 0.5 s screen change.
		Play.Do("wait 112");                                   // the clock reaches 0
		Assert.Equal(SceneManager.SceneName.Finish, SceneManager.CurrentScene);
		Assert.Matches("Rank\n      No\\d \"第\\d名\"\n    Score\n      Value \"" + (int)Me.PlayerScore + "\"", Play.Screen());
		Assert.Contains(GameCtrl.ListPlayers.Skip(1), p => p.PlayerScore > 0);   // the opponents wandered and gathered
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void TouchingFreeNpcsGathersThemAndTheScoreGrowsAndShrinksThePlayer()
	{
		Play.Start();
		PlayerPrefs.SetInt("SkinIndex", 2);                    // a colour other than white
		StartRound("StartGame");
		// The free NPC nearest the player.
		var npc = Free.GetComponentsInChildren<NPC>().OrderBy(n => (n.transform.position - Me.transform.position).sqrMagnitude).First();
		float score = Me.Score, total = Me.PlayerScore;
		npc.transform.position = Me.transform.position + new Vector3(0.3f, 0, 0);
		Play.Do("wait 0.1");
		Assert.Same(Me, npc.Master);
		Assert.Same(GameCtrl.instance.NPCParentTran[1], npc.transform.parent);
		Assert.Equal(score + 1, Me.Score);
		Assert.Equal(total + 1, Me.PlayerScore);
		Assert.Equal(Me.mColor, npc.bornEffect.renderer1.material.GetColor("_TintColor"));   // the born effect in my colour

		// The threshold is size * 10 + (size − 1) * 10: 10 at size 1 and 20 at size 1.5.
		Me.Score = 9;
		Assert.Equal(9, Me.Score);                              // under size 1's 1 * 10 + 0 * 10
		Me.Score = 10;
		Assert.Equal(0, Me.Score);                              // reached: it grows and the score starts again
		Play.Do("wait 0.6");
		Assert.Equal(1.5f, Me.Size, 3);
		Assert.Contains("SizeUp \"变大了！\"", Play.Screen());
		Play.Do("wait 0.5");
		Assert.DoesNotContain("变大了！", Play.Screen());
		Me.Score = 19;
		Assert.Equal(19, Me.Score);
		Me.Score = 20;                                          // size 1.5: 1.5 * 10 + 0.5 * 10
		Play.Do("wait 0.6");
		Assert.Equal(2f, Me.Size, 3);
		// A negative score shrinks one size and wraps to that size's threshold minus 1, here 20 −
		// 1 = 19.
		Me.Score = -1;                                          // back to 1.5, just under its threshold
		Assert.Equal(19, Me.Score);
		Play.Do("wait 0.6");
		Assert.Equal(1.5f, Me.Size, 3);

		var inside = Object.Instantiate(GameCtrl.instance.PrefNode, GameCtrl.instance.MapObj.transform.Find("House").position, Quaternion.identity, Free);
		Play.Do("wait 0.1");
		// Unity's == is true for a destroyed object, while Assert.Null would see the C# reference
		// still there.
		Assert.True(inside == null);                            // born inside a building: removed

		score = Me.Score;
		npc.transform.position = Me.transform.position + new Vector3(6, 0, 0);   // left behind (one frame: nobody else takes it yet)
		Play.Do("wait 0.01");
		Assert.Null(npc.Master);
		Assert.Same(Free, npc.transform.parent);
		Assert.Equal(score - 1, Me.Score);
		npc.transform.position = Me.transform.position + new Vector3(0.3f, 0, 0);   // gathered again: the born effect shows again
		Play.Do("wait 0.1");
		Assert.True(npc.bornEffect.gameObject.activeSelf && npc.bornEffect.renderer4.material != null);
		Assert.Equal(Me.mColor, npc.bornEffect.renderer4.material.GetColor("_TintColor"));
	}

	[Fact]
	public void ABiggerPlayerEatsASmallerOneWithoutNpcsAndTheEatenReviveAfterFourSeconds()
	{
		Play.Start();
		StartRound("StartGame");
		var eater = GameCtrl.ListPlayers[1];
		eater.Score = 10;
		Play.Do("wait 0.6");
		// Counts the "Frcp" events before the meeting, so exactly one more must follow.
		int deaths = VELMENEX.GSA.Api.Events.Count(e => e.id == "Frcp");
		eater.PlayerRig.position = Me.transform.position;     // any NPCs of mine go to the bigger one first
		Play.Do("wait 0.2");
		Assert.False(Me.isAlive);
		Assert.Equal(deaths + 1, VELMENEX.GSA.Api.Events.Count(e => e.id == "Frcp"));   // eaten once
		Assert.Empty(Me.ListNPC);
		Assert.Equal(0, GameCtrl.KillCount);
		Assert.Contains("ReviveCount\n      Text \"即将复活\"\n      3 \"3\"", Play.Screen());
		eater.PlayerRig.position = new Vector3(15, 0, 15);     // sent off: it would eat me again at my start
		Play.Do("wait 1.5");
		Assert.Contains("ReviveCount\n      Text \"即将复活\"\n      2 \"2\"", Play.Screen());
		Play.Do("wait 2.5");
		Assert.True(Me.isAlive);
		Assert.DoesNotContain("即将复活", Play.Screen());

		Me.Score = 10;
		Play.Do("wait 0.6");
		var victim = GameCtrl.ListPlayers.Skip(2).First(p => p.isAlive);
		int kills = GameCtrl.KillCount;
		var spot = Me.transform.position;
		// Up to 120 frames of 0.01 s.
		for (int frame = 0; frame < 120 && victim.isAlive; frame++)
		{
			Me.PlayerRig.position = victim.PlayerRig.position = spot;   // held on me (both held: the bodies push apart): I take its NPCs as they come near, then it
			Play.Do("wait 0.01");
		}
		Assert.False(victim.isAlive);
		Assert.Empty(victim.ListNPC);
		Assert.Equal(kills + 1, GameCtrl.KillCount);
		float eaten = Time.time;
		Assert.Equal(Me.mName.text + " 吃掉了 " + victim.mName.text, GameScene.instance.aName.text + " 吃掉了 " + GameScene.instance.bName.text);
		Play.Do("wait 0.1");                                   // the kill banner grows in
		Assert.Contains("Text \"吃掉了\"", Play.Screen());
		while (!victim.isAlive && Time.time < eaten + 5) Play.Do("wait 0.01");
		// 4 s plus or minus 0.05, with the frames stepped every 0.01 s.
		Assert.InRange(Time.time - eaten, 3.95f, 4.05f);       // revived 4 s after, at its start
		Assert.InRange((victim.norStartPos - victim.transform.position).magnitude, 0, 0.1f);
	}

	[Fact]
	public void ShootRoundIsLockedBelowLevelThreeUntilTheUnlockAd()
	{
		Play.Start();
		Play.Do("send Canvas/Title ChangeMode 1", "send Canvas/Title OnStartGameButtonClick", "send Canvas/Title OnPanelStartGame", "wait 1");
		Assert.Equal(SceneManager.SceneName.Title, SceneManager.CurrentScene);
		Assert.Contains("LevelLimit \"3级解锁\"", Play.Screen());
		// Fill is static. It is restored in finally so a failing assert leaves ads on for the
		// tests after it.
		VELMENEX.ADS.Api.Fill = false;
		try { Assert.Contains("ShowToast = 没有广告", Play.Do("send Canvas/Title ShootModeWatchAdsUnlocked", "wait 1")); }
		finally { VELMENEX.ADS.Api.Fill = true; }
		Assert.Equal(SceneManager.SceneName.Title, SceneManager.CurrentScene);

		Play.Do("send Canvas/Title ShootModeWatchAdsUnlocked", "wait 1");
		Assert.Equal(GameMode.shoot, GameCtrl.instance.GameMode);
		Assert.Contains("Time \"03:00\"", Play.Screen());
		Assert.Equal("true", PlayerPrefs.GetString("WatchAdsUnlockedShootMode"));
		Assert.StartsWith("ShootMap", GameCtrl.instance.MapObj.name);
		Assert.InRange(Object.FindObjectsOfType<NPC>(true).Length, 12, 24);   // 40 * 0.6, but for those born inside a building (often 1 or 2, at times 7)
	}

	[Fact]
	public void NpcsNearAnEnemyShootItsNpcsTheKillsRankThePlayersAndANewNpcAppears()
	{
		Play.Start();
		// Level 3 unlocks the shoot round without the ad.
		PlayerPrefs.SetInt("level", 3);
		StartRound("StartShootGame");
		var enemy = GameCtrl.ListPlayers[1];
		var near = Me.transform.position + new Vector3(2.5f, 0, 0);
		enemy.PlayerRig.position = near;
		for (int i = 0; i < 3; i++) { Me.AddChild(); enemy.AddChild(); }
		bool shot = false, born = false;
		// Runs up to 600 frames (6 s), until either side has a kill.
		for (int frame = 0; frame < 600 && Me.killPoint + enemy.killPoint == 0; frame++)
		{
			enemy.PlayerRig.position = near;                   // it keeps wandering off
			var before = Object.FindObjectsOfType<NPC>();
			var points = GameCtrl.instance.npcPoints.Select(p => p.point).ToArray();    // where NPCs were gathered
			Play.Do("wait 0.01");
			shot |= Object.FindObjectsOfType<Bullet>().Length > 0;
			// A new NPC counts only if it was not there before the frame and stands within 0.1 of
			// a gathered point.
			born |= Free.GetComponentsInChildren<NPC>().Any(n => !before.Contains(n) && points.Any(p => (n.transform.position - p).magnitude < 0.1f));
		}
		Assert.True(shot);
		Assert.True(Me.killPoint + enemy.killPoint > 0);       // an NPC hit twice (2 hp) died
		Assert.True(born);                                     // and a new one stands where one was gathered
		string Leader()                                        // by kills, then by the higher id
		{
			// killPoint * 10 + PlayerID orders by kills and then by id while ids stay below 10.
			// One kill with id 3 scores 13, which beats no kills with id 9.
			var top = GameCtrl.ListPlayers.OrderByDescending(p => p.killPoint * 10 + p.PlayerID).First();
			return "No1 \"1." + top.mName.text + "：" + top.killPoint + "\"";
		}
		bool ranked = false;
		for (int frame = 0; frame < 20 && !ranked; frame++) ranked = Play.Do("wait 0.01", "screen").Contains(Leader());   // redrawn every 0.2 s
		Assert.True(ranked);
	}

	[Fact]
	public void FinishScreenShowsRankScoreKillsCoinsAndExpAndCountsFirstPlacesTasksAndTheBestScore()
	{
		Play.Start();
		// 45 + 20 = 65, which passes level 1's 50. 65 − 50 = 15 of level 2's 40 + 10 * 2 = 60,
		// shown as "15/60".
		PlayerPrefs.SetInt("exp", 45);                         // level 1 needs 40 + 10 * 1
		PlayerPrefs.SetInt("rateCount", 2);                    // the third game, but ads are shut: no rate prompt
		// Shield is static and shuts the ads. The finally turns it off again even on failure.
		VELMENEX.CFG.Api.shield = true;
		GameCtrl.instance.Count = 0;                            // no free NPCs to change my score
		try
		{
			Play.Do("send Canvas/Title OnStartGameButtonClick", "wait 4.5");   // no start tips panel
			Assert.True(GameCtrl.isStart);
			Me.PlayerScore = 30;
			EndRoundAfter(1);
			Play.Do("wait 2.5");                                // the exp bar fills, the level goes up, it fills again
		}
		finally { VELMENEX.CFG.Api.shield = false; }
		var screen = Play.Screen();
		foreach (var shown in new[] { "No1 \"第1名\"", "Value \"30\"", "Value \"+0\"", "AddCoin \"+40\"", "AddExp \"+20\"", "Level \"2\"", "ExpText \"15/60\"", "Count \"40\"", "三倍领取" })
			Assert.True(screen.Contains(shown), shown + "\n" + screen);
		Assert.DoesNotContain("去评价", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("FirstCount"));
		Assert.Equal(1, PlayerPrefs.GetInt("TaskCountnormalGet1"));
		Assert.Equal(1, PlayerPrefs.GetInt("TaskCountnormalplay2"));

		// ExtraCoin: the reward ad pays this round's coins three times, then the Title opens; the next Finish pays its coins once
		Play.Do("send Canvas/Finish ExtraCoin", "wait 1.5");
		Assert.Equal(SceneManager.SceneName.Title, SceneManager.CurrentScene);
		// Three times the round's 40 coins.
		Assert.Equal(3 * 40, GameCtrl.instance.coin);
		int coins = GameCtrl.instance.coin;
		StartRound("StartGame");
		Me.PlayerScore = 20;                                    // lower than the first round's 30
		EndRoundAfter(1);
		// This round's pay is read from the shown "+N".
		int paid = int.Parse(GameObject.Find("Canvas/Finish/AddCoin").GetComponent<UnityEngine.UI.Text>().text.TrimStart('+'));
		Assert.Equal(coins + paid, GameCtrl.instance.coin);
		Assert.Equal(2, PlayerPrefs.GetInt("TaskCountnormalplay2"));
		Play.Do("send Canvas/Finish ChangeToTitle 1", "wait 1.5");
		Assert.Contains("开始游戏", Play.Screen());
		Assert.Contains("最高分：30", Play.Screen());            // the best score, not the last
		Assert.Equal(1, Object.FindObjectOfType<FinishScene>(true).adCoinNum);
	}

	[Fact]
	public void InRoundAdButtonsGiveNpcsCoinsAndATrialSkinAndClose()
	{
		Play.Start();
		// Set before the round starts, so the buttons are built shown.
		Ads.ins.HasAds = true;                                  // a channel with ads: the in-round ad buttons show
		GameCtrl.instance.Count = 0;                            // no free NPCs that could walk in
		Play.Do("send Canvas/Title StartGame", "wait 1");
		Assert.Contains("看视频+20金币", Play.Screen());
		Assert.Contains("试用皮肤", Play.Screen());
		Play.Do("send Canvas/Game StartByAD", "wait 0.5");    // during the 3-2-1: seven more NPCs
		// With Count at 0 only the ad's NPCs are the player's, so both the list and the score are
		// 7.
		Assert.Equal(7, Me.ListNPC.Count);
		Assert.Equal(7, Me.PlayerScore);

		Play.Do("send Canvas/Game AddCoinClick", "wait 0.1");
		Assert.Equal(20, GameCtrl.instance.coin);
		VELMENEX.ADS.Api.Fill = false;
		try { Assert.Contains("ShowToast = 暂无广告", Play.Do("send Canvas/Game AddCoinClick", "wait 0.1")); }
		finally { VELMENEX.ADS.Api.Fill = true; }
		Assert.Equal(20, GameCtrl.instance.coin);

		Play.Do("send Canvas/Game TryUseSkinClick", "wait 0.1");
		Assert.DoesNotContain("试用皮肤", Play.Screen());
		Assert.Contains(GameScene.instance.skik.sprite.name, new[] { "skin1", "skin2", "skin3" });   // any but the default, the last too
		Play.Do("send Canvas/Game OnCloseAdsClick true");
		Assert.DoesNotContain("看视频+20金币", Play.Screen());
	}

	[Fact]
	public void RatingOpensTheStorePageAndTheNextRoundsStartWithTwoMoreNpcs()
	{
		Play.Start();
		// The next game is the third one, which brings the rate prompt while ads are open.
		PlayerPrefs.SetInt("rateCount", 2);
		StartRound("StartGame");
		EndRoundAfter(1);                                       // the third game while ads are open
		Assert.Contains("去评价", Play.Screen());
		Assert.Contains("[open url] market://details?id=", Play.Do("send Canvas/Rate RateUS", "wait 0.6"));
		Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
		Assert.DoesNotContain("去评价", Play.Screen());

		GameCtrl.instance.Count = 0;                            // no free NPCs that could walk in
		Play.Do("send Canvas/Finish ChangeToTitle 1", "wait 1.5", "send Canvas/Title StartGame", "wait 1");
		// With Count at 0 no free NPCs join, so only the two from rating remain.
		Assert.Equal(2, Me.ListNPC.Count);
		Assert.Equal(2, Me.PlayerScore);
	}
}
