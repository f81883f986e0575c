// Stand-in for the VELMENEX SDK (online config and app): config synced, ads not shielded, channel from VELMENEX_CHANNEL.
using System;
using System.Collections.Generic;

namespace VELMENEX.CFG
{
	public static class Api
	{
		public static bool shield = false;   // the server shields ads (TJCfg.adOpen is its opposite)

		static bool isSynced = true;
		static readonly List<Action> waiting = new List<Action>();

		// A test may set it false; the actions waiting for the config run when it is set true again.
		public static bool synced
		{
			get { return isSynced; }
			set
			{
				isSynced = value;
				while (isSynced && waiting.Count > 0)
				{
					var action = waiting[0];
					waiting.RemoveAt(0);
					action?.Invoke();
				}
			}
		}

		public static void WaitSync(Action action)
		{
			waiting.Add(action);
			synced = isSynced;
		}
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
