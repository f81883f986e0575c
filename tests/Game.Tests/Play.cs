using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as Program.Main does, on fresh saved data, and sends it the player loop's commands.</summary>
public static class Play
{
	public static void Start(Action<string> prefs = null)
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		SceneManager.SceneList.Clear();
		Engine.Load(MainScene.Build);
		Engine.Step();
	}

	public static string Do(params string[] lines)
	{
		var output = new StringWriter();
		foreach (var line in lines) Engine.Execute(line, output);
		return output.ToString();
	}

	public static string Screen() => Engine.ReadScreen();
}
