/*
 * Keeps one manager per name in a static dictionary, so Get with the same name returns the same
 * object for the whole process. MakeNewAchievement joins manager name, category and id into the
 * PlayerPrefs key; for example name "A", category "B" and id "C" give Achievement_A_B_C. Equal
 * parts give the same key and so share one achieved flag.
 */
using System;
using System.Collections.Generic;

namespace HyperCasual.User.AchievementSystem
{
    /// <summary>
    /// 名前ごとの実績の管理
    /// </summary>
    public class AchievementManager
    {
        private static readonly Dictionary<string, AchievementManager> managers = new Dictionary<string, AchievementManager>();

        private readonly string name;

        private AchievementManager(string name)
        {
            this.name = name;
        }

        public static AchievementManager Get(string name)
        {
            AchievementManager manager;
            if (!managers.TryGetValue(name, out manager)) managers[name] = manager = new AchievementManager(name);
            return manager;
        }

        public Achievement MakeNewAchievement(string id, string title, Func<bool> achevingFunc, string categoryName)
        {
            return new Achievement($"Achievement_{name}_{categoryName}_{id}", title, achevingFunc);
        }
    }
}
