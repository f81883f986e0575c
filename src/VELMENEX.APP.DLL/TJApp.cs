/*
 * Forwards channel and Quit to VELMENEX.APP.Api and shows a toast natively on Android, or logs it
 * on other platforms.
 */
using UnityEngine;

public static class TJApp
{
	public static string channel { get { return VELMENEX.APP.Api.channel; } }
	public static void Quit()
	{
		VELMENEX.APP.Api.Quit();
	}
	public static void ShowToast(string msg)
	{
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				using (var _AppHelper = new AndroidJavaClass("tj.tools.unity.AppHelper")) { _AppHelper.CallStatic("ShowToast", msg); }
				break;
			default:
				Debug.Log("ShowToast = " + msg);
				break;
		}
	}
}
