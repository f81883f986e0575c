/*
 * Caches the object of type T that FindObjectOfType returns, inactive ones included; once it is
 * destroyed, Unity's null check makes the next read search again.
 */
using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// シーンに一つだけある MonoBehaviour (最初に使われた時にシーンから探す)
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<T>(true);
                return instance;
            }
        }
    }
}
