/*
 * Starts the game through Play and checks the Title's first screen, the daily login count and task
 * reset, name submission, the remembered mode, the sound switch, the language setting and the
 * frame counter. Each test opens with Play.Start, drives the screen with Play.Do commands, reads
 * the drawn texts through Play.Screen and checks PlayerPrefs. Play.Restart reopens the game over
 * the same PlayerPrefs, which is how these tests see what is kept between starts.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>
	/// The Title's name field: each type command writes into it before a Submit.
	/// </summary>
	const string NameInput = "Canvas/Title/Main/Name/Input";

	[Fact]
	public void TitleOpensAndTheFirstStartOfADayCountsALoginAndResetsTheTasks()
	{
		Play.Start();
		var screen = Play.Screen();
		foreach (var shown in new[] { "Level \"1\"", "ExpText \"1/50\"", "最高分：0", "Count \"0\"", "[input: 高手请改名]", "声音：开", "开始游戏" })
			Assert.Contains(shown, screen);
		Assert.Equal(1, PlayerPrefs.GetInt("LoginCount"));

		PlayerPrefs.SetInt("TaskCountnormalplay2", 1);
		// A restart on the same day neither counts another login nor clears the task count set
		// just before.
		Play.Restart();
		Assert.Equal(1, PlayerPrefs.GetInt("LoginCount"));
		Assert.Equal(1, PlayerPrefs.GetInt("TaskCountnormalplay2"));

		// Clearing NewDay makes the next start a new day: the login count goes from 1 to 2 and the
		// task count drops back to 0.
		PlayerPrefs.SetInt("NewDay", 0);
		Play.Restart();
		Assert.Equal(2, PlayerPrefs.GetInt("LoginCount"));
		Assert.Equal(0, PlayerPrefs.GetInt("TaskCountnormalplay2"));
	}

	[Fact]
	public void SubmitSavesAGoodNameAndRefusesEmptySensitiveAndLatinNames()
	{
		Play.Start();
		Play.Do($"type {NameInput} 小雪", "send Canvas/Title Submit");
		Assert.Equal("小雪", NameCreater.GetPlayerName());

		// An empty name and a name with a refused word are both rejected, and the field returns to
		// the saved name.
		Play.Do($"type {NameInput} ", "send Canvas/Title Submit");
		Assert.Contains("[input: 小雪]", Play.Screen());
		Play.Do($"type {NameInput} 雪球赌博", "send Canvas/Title Submit");
		Assert.Contains("[input: 小雪]", Play.Screen());
		Assert.Contains("不能包含英文字符", Play.Do($"type {NameInput} snow", "send Canvas/Title Submit"));
		Assert.Equal("小雪", NameCreater.GetPlayerName());
	}

	[Fact]
	public void RandomNameAndTheNamePanelSaveANameFromTheList()
	{
		Play.Start();
		Play.Do("send Canvas/Title RandomName");
		var name = NameCreater.GetPlayerName();
		Assert.Contains(name, NameCreater.playerNameList);
		Assert.Contains($"[input: {name}]", Play.Screen());

		// The name panel's own RandomName always picks a name other than the one saved.
		Play.Do("send Canvas/Title/Main/Name RandomName");
		Assert.NotEqual(name, NameCreater.GetPlayerName());
		Play.Do($"type {NameInput} 雪人", "send Canvas/Title/Main/Name Submit");
		Assert.Equal("雪人", NameCreater.GetPlayerName());
		Play.Do($"type {NameInput} ", "send Canvas/Title/Main/Name Submit");
		Assert.Equal("雪人", NameCreater.GetPlayerName());
	}

	[Fact]
	public void TheChosenModeIsShownAndTheLastModePlayedComesBack()
	{
		Play.Start();
		Play.Do("send Canvas/Title ChangeMode 1");
		Assert.Contains("射击模式", Play.Screen());
		Play.Do("send Canvas/Title ChangeGameMode true");
		Assert.Contains("Happy", Play.Screen());
		Assert.DoesNotContain("射击模式", Play.Screen());

		// Starting a round in the chosen mode is what stores it, so the restarted Title shows that
		// mode again.
		Play.Do("send Canvas/Title OnStartGameButtonClick", "send Canvas/Title OnPanelStartGame", "wait 1");
		Play.Restart();
		Assert.Contains("Happy", Play.Screen());
	}

	[Fact]
	public void TheSoundSwitchStopsAndRestartsTheMusicAndIsKept()
	{
		Play.Start();
		Assert.True(AudioManager.IsPlayingClip(0));
		Play.Do("send Canvas/Title SoundSwith");
		Assert.False(AudioManager.IsPlayingClip(0));
		Assert.Contains("声音：关", Play.Screen());
		Play.Restart();
		Assert.Contains("声音：关", Play.Screen());
		Play.Do("send Canvas/Title SoundSwith");
		Assert.True(AudioManager.IsPlayingClip(0));
	}

	[Fact]
	public void TextsFollowTheLanguageOfTheGameSettings()
	{
		Play.Start();
		var settings = DataManager.mGameSettings;
		try
		{
			// Inside a try so that the finally puts Chinese back and reruns Init for the tests
			// that follow.
			settings.LanguageType = LanguageManager.LanguageType.英语;
			LanguageManager.Init();
			Assert.Contains("Start", Play.Screen());
			Assert.DoesNotContain("开始游戏", Play.Screen());
			// With the adaptive setting the system language decides, and Simplified Chinese gives
			// the Chinese texts.
			settings.LanguageType = LanguageManager.LanguageType.自适配;
			Application.systemLanguage = SystemLanguage.ChineseSimplified;
			LanguageManager.Init();
			Assert.Contains("开始游戏", Play.Screen());
		}
		finally { settings.LanguageType = LanguageManager.LanguageType.中文; LanguageManager.Init(); }
	}

	[Fact]
	public void TheFpsCounterCountsTheLastSecondAndEscapeQuits()
	{
		Play.Start();
		Play.Do("wait 2");
		// After two seconds the counter shows the frames of the last full second, 59 or 60.
		Assert.Matches("FPS \"(59|60) fps\"", Play.Screen());
		Play.Do("key Escape");
		Assert.True(Engine.QuitRequested);
	}
}
