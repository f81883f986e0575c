/*
 * Holds global game data; Init loads the GameSettings asset called name from Resources, and
 * mGameSettings stays null until then or if the asset is not found.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataManager
{
    public static GameSettings mGameSettings;

    public static List<string[]> List_GameData = new List<string[]>();

    public static string Path = "Assets/Resources";
    public static string name = "GameSettings";
    
    public static void Init()
    {
        mGameSettings = Resources.Load(name, typeof(GameSettings)) as GameSettings;
    }
}
