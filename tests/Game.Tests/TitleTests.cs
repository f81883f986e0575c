/*
 * Drives the Title's side panels: the skin and circle browser with its unlock rules, unlocks by
 * coins and by ads, timed trials, the gift, redeem codes, the shop with payments and restored
 * purchases, the daily tasks, and the starts that add NPCs through an ad or a membership. The
 * helpers read the screen after a short wait, find the title stage's circle, write tick times some
 * minutes in the past, and run commands with ad fill off. State lives in PlayerPrefs and in static
 * ad, payment and channel settings, which are set back in finally blocks.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Title screen's skins, ad rewards, redeem codes, shop, daily tasks and the starts behind ads or membership.</summary>
public class TitleTests
{
	const string Title = "Canvas/Title";
	/// <summary>
	/// The live Title script, read for which panels and buttons are active.
	/// </summary>
	static TitleScene T => TitleScene.ins;
	static string Rule(string line) { Play.Do(line, "wait 0.2"); return Play.Screen(); }   // the unlock rule shows 0.1 s later
	static Transform TitleCircle => GameObject.Find("TitleStage/NormalShoot/Circle").transform;
	/// <summary>
	/// Ticks of the moment that many minutes ago, the form the trial start times take; 10 keeps a
	/// trial running, 61 puts it past its sixty minutes.
	/// </summary>
	static string Ticks(double minutesAgo) => DateTime.Now.AddMinutes(-minutesAgo).Ticks.ToString();
	static string NoFill(params string[] lines)   // the commands with no ad to show
	{
		VELMENEX.ADS.Api.Fill = false;
		// The finally turns fill back on even when a command throws, so the commands after it get
		// ads.
		try { return Play.Do(lines); } finally { VELMENEX.ADS.Api.Fill = true; }
	}

	[Fact]
	public void SkinsAndCirclesShowTheirRuleUnlockWithEnoughCoinsAndAreEquipped()
	{
		Play.Start();
		// 150 coins: the first circle to the right costs 100, leaving 50, short of the next one's
		// 300, so that unlock button is hidden.
		PlayerPrefs.SetInt("coin", 150);
		Play.Do($"send {Title} OpenSkin");
		// The panel opens on the circles with the first one selected, so there is no left button.
		Assert.True(T.circleSelected.activeSelf && !T.leftBtn.activeSelf);
		var screen = Rule($"send {Title} RightBtnClick");
		Assert.Contains("Title \"解锁条件\"", screen);
		Assert.Contains("Value \"100\"", screen);
		Play.Do($"click {Title}/Skin/UnLock", $"click {Title}/Skin/Equip");
		Assert.Equal(50, GameCtrl.instance.coin);
		Assert.Equal(1, PlayerPrefs.GetInt("CircleIndex"));
		Play.Do($"send {Title} RightBtnClick");
		Assert.Contains("no button to press", Play.Do($"click {Title}/Skin/UnLock"));   // 300 coins, 50 owned: hidden
		Assert.Equal(50, GameCtrl.instance.coin);

		Play.Do($"send {Title} SelecteSkinState true");
		Assert.True(T.skinSelected.activeSelf);
		Assert.Contains("等级3级", Rule($"send {Title} SelectSkin 3"));
		Assert.Contains("3日登陆", Rule($"send {Title} RightBtnClick"));
		Assert.Contains("累计10局第一", Rule($"send {Title} RightBtnClick"));
		PlayerPrefs.SetInt("coin", 100);
		// From skin 3, two steps right reached 5; four steps left land on skin 1, which the 100
		// coins unlock before moving right to 2 and going back.
		Play.Do($"send {Title} LeftBtnClick", $"send {Title} LeftBtnClick", $"send {Title} LeftBtnClick", $"send {Title} LeftBtnClick");
		Play.Do($"click {Title}/Skin/UnLock", $"click {Title}/Skin/Equip", $"send {Title} RightBtnClick", $"click {Title}/Skin/Back");
		Assert.Equal(1, PlayerPrefs.GetInt("SkinIndex"));   // the equipped skin and circle, not the last ones looked at
		Assert.Equal(GameCtrl.instance.ArrayCircleColor[1], T.skinRenderer.GetColor("_Color"));
		Assert.Equal("circle1", TitleCircle.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Contains("开始游戏", Play.Screen());
	}

	[Fact]
	public void CirclesThreeAndElevenToFourteenLoadTheirEffectsAndDropTheLastOne()
	{
		Play.Start();
		foreach (var (circle, eff) in new[] { (3, "eff2"), (11, "eff6"), (12, "eff4"), (13, "eff3"), (14, "eff1") })
		{
			PlayerPrefs.SetInt("CircleIndex", circle);
			Play.Do($"send {Title} OpenMain");
			// Children named eff are loaded effects: exactly one, the one paired with that index,
			// must be there.
			var effects = TitleCircle.Cast<Transform>().Where(c => c.name.StartsWith("eff")).Select(c => c.name).ToArray();
			Assert.Equal(new[] { eff + "(Clone)" }, effects);
			// With an effect loaded the circle's own sprite is made fully transparent.
			Assert.Equal(0, TitleCircle.GetComponent<SpriteRenderer>().color.a);
			Assert.True(TitleCircle.GetChild(0).gameObject.layer == 5);   // the title's circle draws on the UI layer
		}
		// Index 2 has no effect: the one loaded before is removed and the sprite's alpha returns
		// to 1.
		PlayerPrefs.SetInt("CircleIndex", 2);
		Play.Do($"send {Title} OpenMain");
		Assert.Equal(0, TitleCircle.childCount);
		Assert.Equal(1, TitleCircle.GetComponent<SpriteRenderer>().color.a);
	}

	[Fact]
	public void LevelLoginDaysAndFirstPlacesUnlockOnOpeningAndBuffCheckShowsARecentTrial()
	{
		Play.Start();
		Assert.DoesNotContain("光圈试用中", Play.Screen());
		// Level 5, three login days and ten first places; the restart unlocks what these counts
		// reach as the Title opens.
		PlayerPrefs.SetInt("level", 5);
		PlayerPrefs.SetInt("LoginCount", 3);
		PlayerPrefs.SetInt("FirstCount", 10);
		// A trial started 10 minutes ago is still running, so its label shows; at 61 minutes it no
		// longer does.
		PlayerPrefs.SetString("BuffTime", Ticks(10));
		Play.Restart();
		// Only these indices may be unlocked by those counts; every other skin and circle from 1
		// up stays locked.
		int[] skins = { 3, 4, 5, 7 }, circles = { 4, 5, 7, 10 };
		for (int i = 1; i < 10; i++) Assert.Equal(skins.Contains(i) ? 1 : 0, PlayerPrefs.GetInt("UnLockSkin" + i));
		for (int i = 1; i < 15; i++) Assert.Equal(circles.Contains(i) ? 1 : 0, PlayerPrefs.GetInt("UnLockCircle" + i));
		Assert.Contains("光圈试用中", Play.Screen());
		Assert.Contains("已登陆3日", Play.Do($"send {Title} OpenSkin", "screen"));
		Assert.Contains("已累计10局", Play.Screen());

		PlayerPrefs.SetString("BuffTime", Ticks(61));
		Play.Restart();
		Assert.DoesNotContain("光圈试用中", Play.Screen());
	}

	[Fact]
	public void WatchedAdsUnlockACircleAtItsCountAndWithoutFillNothingIsCounted()
	{
		Play.Start();
		const string ad = Title + "/Skin/ADGet";
		Play.Do($"send {Title} OpenSkin", $"send {Title} SelectCircle 3");   // the level-10 circle, or five ads
		Assert.Contains("Count \"0/5\"", Play.Screen());
		// With no fill the click shows the no-ad toast and counts nothing, so the four clicks
		// after it leave the count at 4 of 5.
		Assert.Contains("没有广告", NoFill($"click {ad}"));
		for (int i = 0; i < 4; i++) Play.Do($"click {ad}", "wait 0.1");
		Assert.Contains("Count \"4/5\"", Play.Screen());
		Assert.Equal(0, PlayerPrefs.GetInt("UnLockCircle3"));
		// The fifth ad unlocks and equips circle 3, loads its effect and hides the unlock panel.
		Play.Do($"click {ad}", "wait 0.1");
		Assert.Equal(1, PlayerPrefs.GetInt("UnLockCircle3"));
		Assert.Equal(3, PlayerPrefs.GetInt("CircleIndex"));
		Assert.Equal("eff2(Clone)", TitleCircle.GetChild(0).name);
		Assert.False(T.unLockRoot.activeSelf);

		Play.Do($"send {Title} SelecteSkinState true");   // an owned skin offers no ads
		Assert.False(T.tryskin.activeSelf || T.adgetSkin.activeSelf);
		// Skin 1 then unlocks after two ads while circle 3's own count stays at 5.
		T.skinItems[1].tryCount = 2;                       // a skin offered for two ads counts its own
		Play.Do($"send {Title} SelectSkin 1", $"click {ad}", "wait 0.1");
		Assert.Contains("Count \"1/2\"", Play.Screen());
		Play.Do($"click {ad}", "wait 0.1");
		Assert.Equal(1, PlayerPrefs.GetInt("UnLockSkin1"));
		Assert.Equal(5, PlayerPrefs.GetInt("ADGetCircle3"));
		var channel = VELMENEX.APP.Api.channel;
		VELMENEX.APP.Api.channel = "huawei";               // the channel that hides the circles' ad buttons
		try { Play.Do($"send {Title} SelecteSkinState false", $"send {Title} SelectCircle 4"); }
		finally { VELMENEX.APP.Api.channel = channel; }
		Assert.False(T.tryskin.activeSelf || T.adgetSkin.activeSelf);
	}

	[Fact]
	public void ATrialLastsSixtyMinutesTheGiftOffersItAndAnExpiredTrialEnds()
	{
		Play.Start();
		Assert.Contains("礼物", Play.Screen());
		// Taking the gift's trial equips circle 14, and CheckGiftShow then keeps both the trial
		// and gift panels shut.
		Play.Do($"send {Title} OpenShiYong", $"send {Title} SHIyong", "wait 0.1");
		Assert.Equal(14, PlayerPrefs.GetInt("CircleIndex"));
		Play.Do($"send {Title} CheckGiftShow");
		Assert.False(T.shiyong.activeSelf || T.gift.activeSelf);

		// A trial from the skin panel equips the circle without unlocking it.
		Play.Do($"send {Title} OpenSkin", $"send {Title} SelectCircle 12", $"send {Title} SHIyongCircle", "wait 0.1");
		Assert.Equal(12, PlayerPrefs.GetInt("CircleIndex"));
		Assert.Contains("TrialTip \"试用中\"", Play.Screen());
		Assert.Equal(0, PlayerPrefs.GetInt("UnLockCircle12"));

		// Both trials 61 minutes old: the restart ends them, takes the worn circle off back to 0
		// and deletes the expired key.
		PlayerPrefs.SetString("BuffTimeCircle12", Ticks(61));
		PlayerPrefs.SetString("BuffTimeCircle14", Ticks(61));
		Play.Restart();
		Assert.Equal(0, PlayerPrefs.GetInt("CircleIndex"));
		Assert.False(PlayerPrefs.HasKey("BuffTimeCircle12"));
		Play.Do($"send {Title} OpenSkin", $"send {Title} SelectCircle 12");
		Assert.False(T.ShiyongTip.activeSelf);
		Assert.True(T.gift.activeSelf);
		// Once circle 14 is owned the gift is hidden.
		PlayerPrefs.SetInt("UnLockCircle14", 1);
		Play.Do($"send {Title} CheckGiftShow");
		Assert.False(T.gift.activeSelf);

		PlayerPrefs.SetInt("UnLockCircle1", 1);            // a trial that ends while a bought circle is worn leaves it on
		PlayerPrefs.SetInt("CircleIndex", 1);
		PlayerPrefs.SetString("BuffTimeCircle12", Ticks(61));
		Play.Restart();
		Assert.Equal(1, PlayerPrefs.GetInt("CircleIndex"));
	}

	[Fact]
	public void RedeemCodesGiveTheirCoinsOnceEachAndAWrongCodeSaysSo()
	{
		Play.Start();
		const string input = Title + "/Redeem/Board/Input";
		// The numbers are running totals from 0 coins: the codes add 50, 100, 150 and 500, and the
		// last one also unlocks skin 9 and circle 3.
		foreach (var (code, coins) in new[] { ("AYJCS12", 50), ("BYJCS7", 150), ("CYJCS0", 300), ("DYJCS31", 800) })
		{
			Play.Do($"send {Title} OpenReedom", $"type {input} {code}", $"send {Title} Commit", "wait 0.3");
			Assert.Equal(coins, GameCtrl.instance.coin);
			Assert.False(T.reedom.activeSelf);
		}
		Assert.Contains("金币*500、烈焰皮肤*1、\\n炫金特效光圈*1", Play.Screen());
		Assert.True(PlayerPrefs.GetInt("UnLockSkin9") == 1 && PlayerPrefs.GetInt("UnLockCircle3") == 1);

		// Another code of a type already used is refused, and the coins stay at 800.
		Play.Do($"send {Title} OpenReedom", $"type {input} BYJCS8", $"send {Title} Commit");
		Assert.Contains("同种类型的兑换码只能使用一次哦～", Play.Screen());
		Play.Do($"type {input} SNOW2024", $"send {Title} Commit");
		Assert.Contains("兑换码错误!!!", Play.Screen());
		Assert.Contains("Count \"800\"", Play.Screen());
		Play.Do($"send {Title} CloseReedom", "wait 0.3");
		Assert.False(T.reedom.activeSelf);
	}

	[Fact]
	public void ShopPaymentsFailUnpaidUnlessBillingPaysAndTheStoreChannelsRestore()
	{
		Play.Start();
		Play.Do($"send {Title} OpenShop");
		Assert.Contains("3300金币 ￥33", Play.Screen());
		Assert.DoesNotContain("去除广告", Play.Screen());
		// Every product from 0 to 4 fails while billing does not pay, and no coins arrive.
		for (int i = 0; i <= 4; i++) Assert.Contains("ShowToast = 支付失败", Play.Do($"send Canvas/Shop Pay {i}"));
		Assert.Equal(0, GameCtrl.instance.coin);
		var channel = VELMENEX.APP.Api.channel;
		try
		{
			// With billing paying, product 2 adds 1800 coins, shown once the shop closes.
			VELMENEX.IAP.Api.Pays = true;
			Play.Do("send Canvas/Shop Pay 2", "send Canvas/Shop Close");
			Assert.Equal(1800, GameCtrl.instance.coin);
			Assert.Contains("Count \"1800\"", Play.Screen());
			VELMENEX.IAP.Api.Bought.Clear();
			// A week membership bought outside the shop with Pays then off: only a restart on a
			// store channel restores it, leaving Bought empty.
			VELMENEX.IAP.Api.Purchase(new TJIap.Param { product = { name = "周卡会员" } });
			VELMENEX.IAP.Api.Pays = false;
			Play.Restart();
			Assert.False(GameCtrl.instance.IsHaveWeekMember());   // no store channel: nothing restored

			VELMENEX.APP.Api.channel = "tianzi";
			Play.Restart();
			Assert.True(GameCtrl.instance.IsHaveWeekMember());
			Assert.Empty(VELMENEX.IAP.Api.Bought);
			Assert.False(TJAds.freeAd);
			Play.Do($"send {Title} OpenShop");
			Assert.DoesNotContain("去除广告", Play.Screen());   // a member has no ads to remove
			// Setting freeAd brings back the remove-ads item, with its price, when the shop
			// reopens.
			TJAds.freeAd = true;
			Play.Do("send Canvas/Shop Close", $"send {Title} OpenShop");
			Assert.Contains("去除广告 ￥6", Play.Screen());
			Assert.Contains("商店", Play.Screen());
		}
		finally
		{
			VELMENEX.IAP.Api.Pays = false;
			VELMENEX.IAP.Api.Bought.Clear();
			VELMENEX.APP.Api.channel = channel;
		}
	}

	/// <summary>
	/// The task rows under the task panel, in the panel's order.
	/// </summary>
	static TaskItem[] Items => T.taskpanel.GetComponentsInChildren<TaskItem>();
	/// <summary>
	/// Row is the first cloned row; a #2 in a click path picks the second item of that name.
	/// </summary>
	const string Tasks = Title + "/Tasks/CG/BG", Row = Tasks + "/Items/TaskItem(Clone)";

	[Fact]
	public void DailyTasksCountRoundsPayTheirRewardsAndTheTotalAndANewDayResets()
	{
		Play.Start();
		// A round is started and ended at once through GameOverEvent, and Continue returns to the
		// Title with one normal round counted.
		Play.Do($"send {Title} StartGame", "wait 3");
		GameCtrl.GameOverEvent();
		Play.Do("wait 1", "click Canvas/Finish/Continue", "wait 1", $"click {Title}/Main/TaskBtn", "wait 0.3");
		var screen = Play.Screen();
		Assert.Contains("经典模式游戏2局", screen);
		Assert.Contains("Progress \"1/2\"", screen);   // one round played
		Assert.Contains("TotalCoin \"X100\"", screen);
		Assert.False(Items[0].getBtn.activeSelf);
		Assert.True(Items[0].getByADBtn.activeSelf);
		int coins = GameCtrl.instance.coin;
		Assert.Contains("no button to press", Play.Do($"click {Row}/Get", $"click {Tasks}/GetTotal"));   // unfinished: hidden
		Assert.Equal(coins, GameCtrl.instance.coin);

		// A play count of 2 finishes the first task, so its Get button replaces the ad button.
		PlayerPrefs.SetInt("TaskCountnormalplay2", 2);
		PlayerPrefs.SetInt("TaskCountnormalGet1", 0);
		Play.Do($"click {Tasks}/Close", "wait 0.3", $"click {Title}/Main/TaskBtn");
		Assert.True(Items[0].getBtn.activeSelf);
		Assert.False(Items[0].getByADBtn.activeSelf);
		Play.Do($"click {Row}/Get", $"click {Row}#2/GetByAD", "wait 0.1");   // the second row
		// Get pays 20 and the second row's ad claim 25; the total reward later adds 100, reaching
		// 145 over the start.
		Assert.Equal(coins + 20 + 25, GameCtrl.instance.coin);
		Assert.All(Items, i => Assert.True(i.hasGet.activeSelf));
		Assert.Contains("TotalProgress \"2/2\"", Play.Screen());
		Play.Do($"click {Tasks}/GetTotal");
		Assert.Equal(coins + 145, GameCtrl.instance.coin);
		Assert.DoesNotContain("领取总奖励", Play.Screen());

		// Clearing TaskNewDay and dating the first day 1.5 days back gives a new day's list: two
		// shoot-mode tasks, a total of 150 and nothing claimed.
		PlayerPrefs.SetInt("TaskNewDay", 0);
		PlayerPrefs.SetString("TaskFirstDay", DateTime.Now.AddDays(-1.5).Ticks.ToString());
		NoFill($"click {Tasks}/Close", "wait 0.3", $"click {Title}/Main/TaskBtn", "wait 0.3");
		screen = Play.Screen();
		Assert.Contains("射击模式游戏2局", screen);
		Assert.Contains("TotalCoin \"X150\"", screen);
		Assert.Contains("TotalProgress \"0/2\"", screen);
		Assert.Equal(2, Items.Length);
		Assert.All(Items, i => Assert.False(i.hasGet.activeSelf || i.getBtn.activeSelf || i.getByADBtn.activeSelf));
	}

	static void StartedWith(int npcs)   // the start's NPCs join 0.5 s in; a few strays nearby may join with them
	{
		Assert.Equal(npcs, TitleScene.StartNPCCount);
		Assert.InRange(GameCtrl.ListPlayers[0].ListNPC.Count, npcs, npcs + 3);
	}

	[Fact]
	public void TheAdStartsWithSixNpcsInEveryModeTheDirectStartWithoutAndAMemberSkipsTheAd()
	{
		Play.Start();
		Play.Do($"send {Title} OnStartGameButtonClick");
		Assert.Contains("直接开始", Play.Screen());
		Play.Do($"send {Title} OnWatchADsStartGame", "wait 1");
		StartedWith(6);
		Assert.Contains("Time \"02:00\"", Play.Screen());

		Play.Restart();
		Play.Do($"send {Title} OnStartGameButtonClick", $"send {Title} OnPanelStartGame", "wait 1");
		StartedWith(0);

		PlayerPrefs.SetInt("level", 3);
		Play.Restart();
		// At level 3 the shoot mode is open, and SuperStart there also begins with six NPCs.
		Play.Do($"send {Title} ChangeMode 1", $"send {Title} SuperStart", "wait 1");
		Assert.Equal(GameMode.shoot, GameCtrl.instance.GameMode);
		StartedWith(6);

		Play.Restart();
		// In mode 2, SuperStart adds one life and opens the happy mode's matching screen.
		Play.Do($"send {Title} ChangeMode 2");
		Assert.DoesNotContain("匹配中", Play.Screen());
		int lives = T.Player.LifeCount;
		Play.Do($"send {Title} SuperStart", "wait 0.1");
		Assert.Equal(lives + 1, T.Player.LifeCount);
		Assert.Equal(GameMode.happy, GameCtrl.instance.GameMode);
		Assert.Contains("匹配中", Play.Screen());

		Play.Restart();
		// Without fill, SuperStart leaves the Title as it was.
		NoFill($"send {Title} SuperStart", "wait 0.5");
		Assert.Contains("开始游戏", Play.Screen());

		// A membership bought six days ago skips the start tips and still gives six NPCs; at eight
		// days it has run out and the tips show again.
		PlayerPrefs.SetString("WeekMemberBuyTime", DateTime.Now.AddDays(-6).ToString());
		Play.Restart();
		Play.Do($"send {Title} ChangeMode 0", $"send {Title} OnStartGameButtonClick", "wait 1");
		Assert.DoesNotContain("直接开始", Play.Screen());
		StartedWith(6);
		PlayerPrefs.SetString("WeekMemberBuyTime", DateTime.Now.AddDays(-8).ToString());
		Play.Restart();
		Play.Do($"send {Title} OnStartGameButtonClick");
		Assert.Contains("直接开始", Play.Screen());
	}
}
