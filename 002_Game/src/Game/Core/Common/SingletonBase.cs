/*
 * Lazily resolves one instance per T. Instance first looks for any existing T in the loaded
 * scenes, creates a new GameObject named after T only if none is found, and marks the result
 * DontDestroyOnLoad.
 */
using UnityEngine;

namespace Game.Core.Common
{
    /// <summary>
    /// 实现继承自MonoBehaviour的单件模式
    /// 继承该类需要实现无参构造函数，且类实现防止直接AddComponent
    /// </summary>
    public abstract class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        #region Interface Method

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = GameObject.FindObjectOfType<T>();

                    // 有时候场景会因为美术制作导致存在多个被继承单件类的实例
                    if (_instance == null)
                    {
                        var tName = typeof(T).Name;
                        // Access during shutdown still creates the object and only logs a warning.
                        if (GameRuntime.IsShuttingDown)
                        {
                            TitanUtil.Log.Warn("You should not access '{0}' when game shutting down", tName);
                        }
                        var go = new GameObject();
                        go.name = tName;
                        _instance = go.AddComponent<T>();
                    }
                    GameObject.DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        /// <summary>
        /// Reads Instance only to force the lookup or creation to happen now.
        /// </summary>
        public static void Touch()
        {
            var instance = SingletonBase<T>.Instance;
        }
        #endregion

        #region Private

        private static T _instance = null;

        protected SingletonBase() { }

        #endregion
    }
}
