/*
 * An achievement is a PlayerPrefs flag under its key. TryAchieving polls the condition delegate,
 * and on success it writes the flag as 1, saves PlayerPrefs and notifies the onAchieved listeners.
 * Because the flag persists, IsAchieved stays true in later sessions, and later TryAchieving calls
 * return before the condition runs.
 */
using System;
using UnityEngine;

namespace HyperCasual.User.AchievementSystem
{
    /// <summary>
    /// 実績 (一度だけ達成され、PlayerPrefs に残る)
    /// </summary>
    public class Achievement
    {
        private readonly string key;
        private readonly Func<bool> achievingFunc;
        private Func<float> ratioFunc;
        private Func<string> ratioTextFunc;
        private event Action<Achievement> onAchieved;

        public Achievement(string key, string title, Func<bool> achievingFunc)
        {
            this.key = key;
            this.achievingFunc = achievingFunc;
            Title = title;
        }

        public string Title { get; private set; }

        public bool IsAchieved
        {
            get { return PlayerPrefs.GetInt(key, 0) == 1; }
        }

        public void TryAchieving()
        {
            // Checking IsAchieved first means the condition is never evaluated again after
            // success, and the listeners never fire a second time for the same key.
            if (IsAchieved || !achievingFunc()) return;

            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
            if (onAchieved != null) onAchieved.Invoke(this);
        }

        public void RegisterRatioFunc(Func<float> func)
        {
            ratioFunc = func;
        }

        public void RegisterRatioTextFunc(Func<string> func)
        {
            ratioTextFunc = func;
        }

        public void AddListenerOnAchieved(Action<Achievement> listener)
        {
            onAchieved += listener;
        }
    }
}
