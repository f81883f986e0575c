/*
 * Editable asset holding game-wide flags, the language choice and a per-level list of knife count,
 * difficulty and boss flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSettings : ScriptableObject
{
    //显示FPS
    public bool ShowFPS;
    //本地化设置
    public bool Localization;
    public LanguageManager.LanguageType LanguageType;

    public List<LvData> LvDataList;

    [Serializable]
    public class LvData
    {
        public int KnifeCount;
        public int Difficulty;
        public bool IsBoss;
    }
}
