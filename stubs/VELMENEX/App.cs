// Stand-in for the VELMENEX SDK (online config and app): config synced, ads not shielded, channel from VELMENEX_CHANNEL.
using System;

namespace VELMENEX.CFG
{
	public static class Api
	{
		public static bool shield = false;   // the server shields ads (TJCfg.adOpen is its opposite)

		public static bool synced { get; } = true;

		// the config is synced: the action runs now
		public static void WaitSync(Action action) => action?.Invoke();
	}
}

namespace VELMENEX.APP
{
	public static class Api
	{
		// "desktop" by default: no channel check in the game matches it.
		public static string channel = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("VELMENEX_CHANNEL"))
			? "desktop" : Environment.GetEnvironmentVariable("VELMENEX_CHANNEL");

		public static void Quit()
		{
			UnityEngine.Debug.Log("VELMENEX.APP Quit");
			UnityEngine.Engine.QuitRequested = true;
		}
	}
}
