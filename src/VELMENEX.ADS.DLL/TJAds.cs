/*
 * Wraps VELMENEX.ADS.Api banner, "Normal" and rewarded ad calls behind static methods. Each
 * parameterless overload forwards a fresh Param, and each Show or Remove call logs a warning
 * first. It also reads ad tags from Android native code and keeps a freeAd flag in PlayerPrefs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class TJAds
{
	public enum Place
	{
		LEFT = 3,
		RIGHT = 5,
		CENTER = 17,
		TOP = 48,
		BOTTOM = 80,
		顶部 = TOP,
		/// <summary>
		/// Combines two flags: 80 | 17 = 81.
		/// </summary>
		首页 = BOTTOM | CENTER,
	}

	public enum Tag
	{
		none = 0,
		channel = 1,
		gdt = 2,
		ttad = 3,
	}

	public class Param : VELMENEX.ADS.Param
	{
		/// <summary>
		/// Lazily creates a CallbackInfo in the base field when it is missing or of another type,
		/// so callers can Add callbacks directly.
		/// </summary>
		new public CallbackInfo cbi { get { return (base.cbi as CallbackInfo) ?? (base.cbi = new CallbackInfo()) as CallbackInfo; } }
		/// <summary>
		/// Write-only; it casts the value into the library's own Place enum.
		/// </summary>
		public new Place place { set { base.place = (VELMENEX.ADS.Place)value; } }
	}

	public static void ShowBanner()
	{
		ShowBanner(new Param { place = Place.BOTTOM | Place.CENTER });
	}

	public static void ShowBanner(Param param)
	{
		Debug.LogWarning("TJAds.ShowBanner");
		VELMENEX.ADS.Api.ShowBanner(param);
	}

	public static void RemoveBanner()
	{
		RemoveBanner(new Param());
	}

	public static void RemoveBanner(Param param)
	{
		Debug.LogWarning("TJAds.RemoveBanner");
		VELMENEX.ADS.Api.RemoveBanner(param);
	}

	public static bool NormalReady()
	{
		return NormalReady(new Param());
	}

	public static bool NormalReady(Param param)
	{
		return VELMENEX.ADS.Api.NormalReady(param);
	}

	public static void ShowNormal()
	{
		ShowNormal(new Param());
	}

	public static void ShowNormal(Param param)
	{
		Debug.LogWarning("TJAds.ShowNormal");
		VELMENEX.ADS.Api.ShowNormal(param);
	}

	public static bool RewardReady()
	{
		return RewardReady(new Param());
	}

	public static bool RewardReady(Param param)
	{
		return VELMENEX.ADS.Api.RewardReady(param);
	}

	public static void ShowReward()
	{
		ShowReward(new Param());
	}

	public static void ShowReward(Param param)
	{
		Debug.LogWarning("TJAds.ShowReward");
		VELMENEX.ADS.Api.ShowReward(param);
	}

	public static List<Tag> tags
	{
		get
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					{
						// Only Android asks native code for tags; every other platform gets an
						// empty list.
						using var exApi = new AndroidJavaClass("tj.ADS.ExApi");
						string adtags = exApi.CallStatic<string>("ADTags");
						Debug.Log("ADTags = " + adtags);
						return JsonConvert.DeserializeObject<List<Tag>>(adtags);
					}
			}
			return new List<Tag>();
		}
	}
	public static bool freeAd
	{
		// Defaults to true when unset; the value is stored as bool text and parsed back.
		get { return bool.Parse(PlayerPrefs.GetString("TJAds.freeAd", bool.TrueString)); }
		set { PlayerPrefs.SetString("TJAds.freeAd", value.ToString()); }
	}
}
