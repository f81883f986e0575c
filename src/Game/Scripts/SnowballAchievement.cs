/*
 * Builds the game's achievements at load time on the "__Default" manager and wires each one to the
 * events that can complete it. Every achievement goes through the same steps: create it with a
 * condition, store it in the list, link it to the "Character" skin whose name equals its id,
 * subscribe a recheck to a ScoreManager update stream or a StateManager state event, register a
 * progress ratio and progress text, and open a popup once it is achieved. Conditions and progress
 * are lambdas, so they read ScoreManager and UserDataManager values at the moment they are
 * evaluated, not when they are registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using HyperCasual.User;
using HyperCasual.User.AchievementSystem;

public class SnowballAchievement : HyperCasual.SingletonMonoBehaviour<SnowballAchievement>
{
	AchievementManager achievementManager;

	/// <summary>
	/// Every achievement built in SetAchievement is appended here in creation order.
	/// </summary>
	List<Achievement> achievements = new List<Achievement>();

	/// <summary>
	/// Unity calls this static method after the first scene loads, so the achievements are set up
	/// without any scene object referring to this class.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	public static void Init()
	{
		Instance.SetAchievement();
	}

	void SetAchievement()
	{
		// All achievements go to the manager registered under "__Default"; nothing in this method
		// reads the achievementManager field.
		var _achievementManager = AchievementManager.Get("__Default");
		var score = ScoreManager.Instance;
		// Skins are matched against the "Character" group only.
		var skins = SkinManager.Instance.GetSkinGroup("Character");

		// Looks up the skin whose name equals the achievement id; List.Find gives null when no
		// skin has that name, and that null is passed on as is.
		System.Action<string, Achievement> TryConnectSkin = (string name, Achievement ac) =>
			{
				var skin = skins.Skins.Find(a => a.Name == name);
				SkinManager.Instance.TryConnectAchievementAndSkin(skin, ac);
			};

		var userData = UserDataManager.Instance;

		//連続ログイン(１日目)
		var aLogin = _achievementManager.MakeNewAchievement(
			id: "loginTommorow",
			title: "连续2天登录",
			achevingFunc: () => userData.GetTotalLoginDays() >= 2,
			categoryName: "Default");
		achievements.Add(aLogin);
		TryConnectSkin("loginTommorow", aLogin);
		// The login checks run only when the Init state ends, which StateManager triggers two
		// frames after its Start by shifting to Title, so login days are evaluated at that point
		// and not again in this file.
		StateManager.Init.OnEnd.Subscribe(_ =>
		{
			aLogin.TryAchieving();
		});
		// Progress counts days beyond the first: with 1 total login day the ratio is 0 and the
		// text "0/1", and with 2 days it is 1 and "1/1".
		aLogin.RegisterRatioFunc(() =>  (userData.GetTotalLoginDays()-1) / (float)1);
		aLogin.RegisterRatioTextFunc(() => $"{userData.GetTotalLoginDays()-1}/1");
		aLogin.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});
		
		//連続ログイン (７日目)
		var aLoginC7 = _achievementManager.MakeNewAchievement(
			id: "loginContinue7",
			title: "连续7天登录",
			achevingFunc: () => userData.GetContinuousLoginDays() >= 7,
			categoryName: "Default");
		achievements.Add(aLoginC7);
		TryConnectSkin("loginContinue7", aLoginC7);
		StateManager.Init.OnEnd.Subscribe(_ =>
		{
			aLoginC7.TryAchieving();
		});
		// With 3 consecutive days the ratio is 3/7, about 0.43, and the text reads "3/7".
		aLoginC7.RegisterRatioFunc(() =>  userData.GetContinuousLoginDays() / (float)7);
		aLoginC7.RegisterRatioTextFunc(() => $"{userData.GetContinuousLoginDays()}/7");
		aLoginC7.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// 第一名を取る
		var aChamp = _achievementManager.MakeNewAchievement(
				   id: "champion",
				   title: "获得第一名",
				   achevingFunc: () => score.playerOrder == 1,
				   categoryName: "Default");
		achievements.Add(aChamp);
		TryConnectSkin("champion", aChamp);
		// Checked two frames after the Success state starts, reading playerOrder at that moment;
		// only finishing first (playerOrder 1) completes it.
		StateManager.Success.OnStart.DelayFrame(2)
			.Subscribe(_ =>
				{
					aChamp.TryAchieving();
				});
		// Progress is all or nothing: 1 once the best order reached is 1, otherwise 0, and the
		// text shows that best order.
		aChamp.RegisterRatioFunc(() => score.BestOrder == 1 ? 1 : 0);
		aChamp.RegisterRatioTextFunc(() => $"最佳 {score.BestOrder}");
		aChamp.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// 1位を50回とる
		var aChampx50 = _achievementManager.MakeNewAchievement(
				   id: "champTotal50",
				   title: "获得50次第一名",
				   achevingFunc: () => score.TopCount >= 50,
				   categoryName: "Default");
		achievements.Add(aChampx50);
		TryConnectSkin("champTotal50", aChampx50);
		// Rechecked on every TopCount update; with 20 wins the ratio is 0.4 and the text "20 /
		// 50".
		score.OnUpdateTopCount
			 .Subscribe(_ =>
				{
					aChampx50.TryAchieving();
				});
		aChampx50.RegisterRatioFunc(() => score.TopCount / 50f);
		aChampx50.RegisterRatioTextFunc(() => $"{score.TopCount} / 50");
		aChampx50.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// 雪玉を2倍にする
		var aSnowballx2 = _achievementManager.MakeNewAchievement(
				   id: "x2Snowball",
				   title: "制作比自身大2倍的雪球",
				   achevingFunc: () => score.MaxSnowballSizeRate >= 2,
				   categoryName: "Default");
		achievements.Add(aSnowballx2);
		TryConnectSkin("x2Snowball", aSnowballx2);
		// Both size achievements listen to the same max-size stream, so one update can complete
		// the 2x and 4x goals together if the rate jumps past 4.
		score.OnUpdateMaxSnowballSizeRate
			 .Subscribe(size =>
				{
					aSnowballx2.TryAchieving();
				});
		aSnowballx2.RegisterRatioFunc(() => score.MaxSnowballSizeRate / 2f);
		// The displayed best is truncated to one decimal, not rounded: a rate of 2.37 gives
		// Floor(23.7) = 23, times 0.1 = 2.3, shown as "2.3".
		aSnowballx2.RegisterRatioTextFunc(()=> $"最佳 {Mathf.Floor(score.MaxSnowballSizeRate * 10) * 0.1f:0.0}");
		aSnowballx2.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// 雪玉を4倍にする
		var aSnowballx4 = _achievementManager.MakeNewAchievement(
				   id: "x4Snowball",
				   title: "制作比自身大4倍的雪球",
				   achevingFunc: () => score.MaxSnowballSizeRate >= 4,
				   categoryName: "Default");
		achievements.Add(aSnowballx4);
		TryConnectSkin("x4Snowball", aSnowballx4);
		score.OnUpdateMaxSnowballSizeRate
			 .Subscribe(size =>
				{
					aSnowballx4.TryAchieving();
				});
		aSnowballx4.RegisterRatioFunc(() => score.MaxSnowballSizeRate / 4f);
		aSnowballx4.RegisterRatioTextFunc(()=> $"最佳 {Mathf.Floor(score.MaxSnowballSizeRate * 10) * 0.1f:0.0}");
		aSnowballx4.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ある一つのゲームにおいて、4人以上に勝つ
		var aKill4in1 = _achievementManager.MakeNewAchievement(
				   id: "Kill4In1Game",
				   title: "在一局比赛中击败超过4个玩家",
				   achevingFunc: () => score.KillPerOneGame >= 4,
				   categoryName: "Default");
		achievements.Add(aKill4in1);
		TryConnectSkin("Kill4In1Game", aKill4in1);
		// The 4-kill and 6-kill achievements both recheck on per-game kill updates, and their
		// ratios are not capped here: 5 kills gives 1.25 toward 4 and about 0.83 toward 6.
		score.OnUpdateKillPerOneGame
			 .Subscribe(count =>
				{
					aKill4in1.TryAchieving();
				});
		aKill4in1.RegisterRatioFunc(() => score.KillPerOneGame / 4f);
		aKill4in1.RegisterRatioTextFunc(() => $"{score.KillPerOneGame}/4");
		aKill4in1.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ある一つのゲームにおいて、6人以上に勝つ
		var aKill6in1 = _achievementManager.MakeNewAchievement(
				   id: "Kill6In1Game",
				   title: "在一局比赛中击败超过6个玩家",
				   achevingFunc: () => score.KillPerOneGame >= 6,
				   categoryName: "Default");
		achievements.Add(aKill6in1);
		TryConnectSkin("Kill6In1Game", aKill6in1);
		score.OnUpdateKillPerOneGame
			 .Subscribe(count =>
				{
					aKill6in1.TryAchieving();
				});
		aKill6in1.RegisterRatioFunc(() => score.KillPerOneGame / 6f);
		aKill6in1.RegisterRatioTextFunc(() => $"{score.KillPerOneGame}/6");
		aKill6in1.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ゲーム中に合計100人以上に勝つ
		var aKillTotal100 = _achievementManager.MakeNewAchievement(
				   id: "KillTotal100",
				   title: "比赛中击败超过100个玩家",
				   achevingFunc: () => score.TotalKillCount >= 100,
				   categoryName: "Default");
		achievements.Add(aKillTotal100);
		TryConnectSkin("KillTotal100", aKillTotal100);
		// This check is triggered by per-game kill updates, while its condition and progress read
		// TotalKillCount.
		score.OnUpdateKillPerOneGame
			 .Subscribe(count =>
				{
					aKillTotal100.TryAchieving();
				});
		aKillTotal100.RegisterRatioFunc(() => score.TotalKillCount / 100f);
		aKillTotal100.RegisterRatioTextFunc(() => $"{score.TotalKillCount}/100");
		aKillTotal100.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ランク1に到達する
		var aRank1 = _achievementManager.MakeNewAchievement(
				   id: "Rank1Silver",
				   title: "达到白银段位",
				   achevingFunc: () => score.Rank >= 3,
				   categoryName: "Default");
		achievements.Add(aRank1);
		TryConnectSkin("Rank1Silver", aRank1);
		// The six rank achievements all recheck on OnUpdateRank with thresholds 3, 6, 9, 12, 15
		// and 18 on score.Rank; progress is Rank divided by the threshold, so Rank 4 shows "4/6",
		// about 0.67, toward the second.
		score.OnUpdateRank
			 .Subscribe(rank =>
				{
					aRank1.TryAchieving();
				});
		aRank1.RegisterRatioFunc(() => score.Rank / 3f);
		aRank1.RegisterRatioTextFunc(() => $"{score.Rank}/3");
		aRank1.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ランク2に到達する
		var aRank2 = _achievementManager.MakeNewAchievement(
				   id: "Rank2Gold",
				   title: "达到黄金段位",
				   achevingFunc: () => score.Rank >= 6,
				   categoryName: "Default");
		achievements.Add(aRank2);
		TryConnectSkin("Rank2Gold", aRank2);
		score.OnUpdateRank
			 .Subscribe(rank =>
				{
					aRank2.TryAchieving();
				});
		aRank2.RegisterRatioFunc(() => score.Rank / 6f);
		aRank2.RegisterRatioTextFunc(() => $"{score.Rank}/6");
		aRank2.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ランク3に到達する
		var aRank3 = _achievementManager.MakeNewAchievement(
				   id: "Rank3Diamond",
				   title: "达到钻石段位",
				   achevingFunc: () => score.Rank >= 9,
				   categoryName: "Default");
		achievements.Add(aRank3);
		TryConnectSkin("Rank3Diamond", aRank3);
		score.OnUpdateRank
			 .Subscribe(rank =>
				{
					aRank3.TryAchieving();
				});
		aRank3.RegisterRatioFunc(() => score.Rank / 9f);
		aRank3.RegisterRatioTextFunc(() => $"{score.Rank}/9");
		aRank3.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ランク4に到達する
		var aRank4 = _achievementManager.MakeNewAchievement(
				   id: "Rank4Expert",
				   title: "达到专家段位",
				   achevingFunc: () => score.Rank >= 12,
				   categoryName: "Default");
		achievements.Add(aRank4);
		TryConnectSkin("Rank4Expert", aRank4);
		score.OnUpdateRank
			 .Subscribe(rank =>
				{
					aRank4.TryAchieving();
				});
		aRank4.RegisterRatioFunc(() => score.Rank / 12f);
		aRank4.RegisterRatioTextFunc(() => $"{score.Rank}/12");
		aRank4.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ランク5に到達する
		var aRank5 = _achievementManager.MakeNewAchievement(
				   id: "Rank5Master",
				   title: "达到大师段位",
				   achevingFunc: () => score.Rank >= 15,
				   categoryName: "Default");
		achievements.Add(aRank5);
		TryConnectSkin("Rank5Master", aRank5);
		score.OnUpdateRank
			 .Subscribe(rank =>
				{
					aRank5.TryAchieving();
				});
		aRank5.RegisterRatioFunc(() => score.Rank / 15f);
		aRank5.RegisterRatioTextFunc(() => $"{score.Rank}/15");
		aRank5.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});

		// ランク6に到達する
		var aRank6 = _achievementManager.MakeNewAchievement(
				   id: "Rank6Legend",
				   title: "达到王者段位",
				   achevingFunc: () => score.Rank >= 18,
				   categoryName: "Default");
		achievements.Add(aRank6);
		TryConnectSkin("Rank6Legend", aRank6);
		score.OnUpdateRank
			 .Subscribe(rank =>
				{
					aRank6.TryAchieving();
				});
		aRank6.RegisterRatioFunc(() => score.Rank / 18f);
		aRank6.RegisterRatioTextFunc(() => $"{score.Rank}/18");
		aRank6.AddListenerOnAchieved(a =>
		{
			ActivePopup.Instance.OpenAchievePopup(a);
		});
	}
}
