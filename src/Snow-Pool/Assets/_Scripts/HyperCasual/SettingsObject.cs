/*
 * Each closed type T has its own static cache, so the Resources lookup runs once; when no asset is
 * found, the in-memory default is cached and no later lookup is made.
 */
using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// 設定データ (Resources/型名 の ScriptableObject、無ければ既定値)
    /// </summary>
    public abstract class SettingsObject<T> : ScriptableObject where T : SettingsObject<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = Resources.Load<T>(typeof(T).Name);
                if (instance == null) instance = CreateInstance<T>();
                return instance;
            }
        }
    }
}
