/*
 * Holds the skin groups set in the Inspector. It unlocks a skin by writing PlayerPrefs key
 * UnLockSkin plus the skin's SkinIndex as 1, either at once or when the linked achievement is
 * reached.
 */
using System;
using System.Collections.Generic;
using HyperCasual.User.AchievementSystem;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// スキンのグループ (実績で解放されるスキン)
    /// </summary>
    public class SkinManager : SingletonMonoBehaviour<SkinManager>
    {
        [Serializable]
        public class Skin
        {
            public string Name;
            // TitleScene の皮肤番号 (UnLockSkin + 番号)
            public int SkinIndex;
        }

        [Serializable]
        public class SkinGroup
        {
            public string Name;
            public List<Skin> Skins = new List<Skin>();
        }

        [SerializeField] private List<SkinGroup> skinGroups = new List<SkinGroup>();

        public SkinGroup GetSkinGroup(string name)
        {
            // An unknown name gives a new, empty group that is not added to skinGroups, so callers
            // get no skins instead of null.
            return skinGroups.Find(g => g.Name == name) ?? new SkinGroup { Name = name };
        }

        /// <summary>
        /// 実績を達成したらスキンを解放する
        /// </summary>
        public void TryConnectAchievementAndSkin(Skin skin, Achievement achievement)
        {
            // A null skin links nothing; the achievement is left untouched.
            if (skin == null) return;

            // An achievement reached in an earlier session unlocks the skin immediately, which
            // only rewrites the flag. Otherwise the unlock waits for the achievement's onAchieved
            // event.
            if (achievement.IsAchieved) Unlock(skin);
            else achievement.AddListenerOnAchieved(_ => Unlock(skin));
        }

        private void Unlock(Skin skin)
        {
            PlayerPrefs.SetInt("UnLockSkin" + skin.SkinIndex, 1);
        }
    }
}
