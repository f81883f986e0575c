/*
 * Loads the scene that MainScene.Build makes, then hands the console streams to Engine.Run.
 */
using System;
using UnityEngine;

/// <summary>
/// 启动：载入场景，交给引擎的主循环（命令从标准输入读）
/// </summary>
public static class Program
{
	public static void Main()
	{
		Engine.Load(MainScene.Build);
		Engine.Run(Console.In, Console.Out);
	}
}
