// Stand-in for the VELMENEX SDK (ads): ads are there while Fill is on; a rewarded ad is watched to its end on the next frame.
using System;
using UnityEngine;

namespace VELMENEX.ADS
{
	public enum Place { }

	public class Param
	{
		public CallbackInfo cbi;
		public Place place;
		public bool extraAd;
	}

	public static class Api
	{
		public static bool Fill = true;                              // an ad is ready to show

		static void Note(string what)
		{
			Debug.Log("VELMENEX.ADS " + what);
		}

		public static bool NormalReady(Param param) { return Fill; }
		public static bool RewardReady(Param param) { return Fill; }

		public static void ShowNormal(Param param) { Note(Fill ? "ShowNormal" : "ShowNormal: no ad"); }
		public static void ShowBanner(Param param) { Note("ShowBanner " + (int)param.place); }
		public static void RemoveBanner(Param param) { Note("RemoveBanner"); }

		// Expose now; Reward and Close when the player has watched it (the next frame), so callbacks added right after the call still run.
		public static void ShowReward(Param param)
		{
			if (!Fill)
			{
				Note("ShowReward: no ad");
				param.cbi?.Run(EventType.NoAds);
				return;
			}
			Note("ShowReward");
			param.cbi?.Run(EventType.Expose);
			Action watched = null;
			watched = () =>
			{
				Engine.Ticked -= watched;
				param.cbi?.Run(EventType.Reward);
				param.cbi?.Run(EventType.Close);
			};
			Engine.Ticked += watched;
		}
	}
}
