/*
 * Opens the app store page for this application's identifier.
 */
using UnityEngine;

/// <summary>
/// 去应用商店评分
/// </summary>
public static class RateApp
{
    public static void RateGame()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
