using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as Program.Main does, on fresh saved data, and sends it the player loop's commands.</summary>
public static class Play
{
	public static void Start()
	{
		// Each Start uses a new random folder, so one test's saved data never reaches another.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Restart();
	}

	/// <summary>Starts the game again on the saved data that it has.</summary>
	public static void Restart()
	{
		SceneManager.SceneList.Clear();
		GameCtrl.ListPlayers.Clear(); // filled by GameCtrl.Start, never emptied
		foreach (var list in new[] { "List_SoundAS", "List_MusicAS" }) // the game has one scene: its audio sources die only with a restart
			((System.Collections.IList)typeof(AudioManager).GetField(list, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		foreach (var state in typeof(StateManager).GetFields(BindingFlags.Public | BindingFlags.Static)) // the states are static: the old scene's subscriptions go with it
			foreach (var f in typeof(StateManager.State).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)) if (f.FieldType == typeof(UniRx.Subject<UniRx.Unit>)) f.SetValue(state.GetValue(null), new UniRx.Subject<UniRx.Unit>());
		GameScene.ListPlayers.Clear(); GameCtrl.isStart = false; // the rounds' other statics: the ranking's players of the old scene, a round left running
		Engine.Load(MainScene.Build);
		Engine.Wait(0.5f);
	}

	/// <summary>The commands' output and the game's log meanwhile.</summary>
	public static string Do(params string[] lines)
	{
		var output = new StringWriter();
		var console = Console.Out;
		// The game's log written during the commands goes into the returned text. The finally
		// restores the console even when a command throws.
		Console.SetOut(output);
		try { foreach (var line in lines) Engine.Execute(line, output); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	public static string Screen() => Engine.ReadScreen();
}
