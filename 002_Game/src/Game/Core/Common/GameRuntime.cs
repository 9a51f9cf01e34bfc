/*
 * Holds runtime state in static fields, so every access sees the same values whichever instance
 * exists. The component survives scene loads and sets IsShuttingDown on application quit, and
 * CtrlBase and SingletonBase read that flag.
 */
using System;
using UnityEngine;

namespace Game.Core.Common
{
    /// <summary>
    /// 游戏运行时，作用主要是:
    /// 1. 记录游戏当前所处发布模式
    /// 2. 游戏逻辑挂载，一般游戏中loop逻辑
    /// </summary>
    public sealed class GameRuntime : SingletonBase<GameRuntime>
    {
        public GameRuntime(){}
        
        #region Interface Method

        /// <summary>
        /// Fixed at Production, since nothing here writes _mode.
        /// </summary>
        public static GameRuntimeMode Mode                  { get{return _mode;} }

        /// <summary>
        /// 游戏是否正在关闭
        /// </summary>
        public static bool IsShuttingDown                   { get { return _shuttingDown; } }

        /// <summary>
        /// 加载的场景Uid
        /// </summary>
        public static System.Guid LoadedSceneUid
        {
            get { return _loadedSceneUid; }
            set { _loadedSceneUid = value; }
        }

        public static string LoadedSceneName
        {
            get { return _loadedSceneName; }
            set { _loadedSceneName = value; }
        }

        /// <summary>
        /// 给编辑器使用的
        /// </summary>
        public static bool LoadFromAbd { get { return true; } set { } }

        /// <summary>
        /// Always reads true; assignments are accepted and discarded.
        /// </summary>
        public static bool LoadAssetBundleFromPatchServer { get { return true; } set { } }

        public static bool DisableSomeThing { get { return _disabled; } set { _disabled = value; } }
        #endregion

        #region Private

        private static GameRuntimeMode _mode = GameRuntimeMode.Production;
        private static bool _shuttingDown = false;
        private static System.Guid _loadedSceneUid = System.Guid.Empty;
        private static string _loadedSceneName = string.Empty;
        private static bool _disabled = false;

        private void Awake()
        {
            UnityEngine.Object.DontDestroyOnLoad(this);
        }

        private void OnApplicationQuit()
        {
            // Set once and never reset, so controllers and singletons can tell teardown apart from
            // ordinary destruction.
            _shuttingDown = true;
        }
        #endregion
    }
}
