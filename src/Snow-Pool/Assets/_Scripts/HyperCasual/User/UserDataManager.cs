/*
 * Counts login days in PlayerPrefs. Both getters record today before they read, so the first read
 * on a new day updates the counters before returning them.
 */
using System;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// ユーザーのログイン記録 (PlayerPrefs)
    /// </summary>
    public class UserDataManager
    {
        private static UserDataManager instance;

        public static UserDataManager Instance
        {
            get { return instance ?? (instance = new UserDataManager()); }
        }

        public int GetTotalLoginDays()
        {
            // Recording here means a caller never sees counters that are a day behind.
            RecordLogin();
            return PlayerPrefs.GetInt("UserTotalLoginDays");
        }

        public int GetContinuousLoginDays()
        {
            RecordLogin();
            return PlayerPrefs.GetInt("UserContinuousLoginDays");
        }

        // 今日のログインを記録する (一日一回)
        private void RecordLogin()
        {
            // Whole days counted from DateTime.MinValue on the local clock; consecutive calendar
            // days differ by exactly 1.
            var today = (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay);
            var lastDay = PlayerPrefs.GetInt("UserLastLoginDay", 0);
            // A second call on the same day changes nothing, so each day is counted once.
            if (lastDay == today) return;

            // Only yesterday continues the streak; a gap, or the first run where lastDay is 0,
            // restarts it at 1. With lastDay 100, today 101 gives the old streak plus 1, while
            // today 103 gives 1.
            var continuous = lastDay == today - 1 ? PlayerPrefs.GetInt("UserContinuousLoginDays") + 1 : 1;
            PlayerPrefs.SetInt("UserContinuousLoginDays", continuous);
            PlayerPrefs.SetInt("UserTotalLoginDays", PlayerPrefs.GetInt("UserTotalLoginDays") + 1);
            PlayerPrefs.SetInt("UserLastLoginDay", today);
        }
    }
}
