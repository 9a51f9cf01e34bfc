/*
 * Integer codes for global scene events and for scene manager events, plus an enum of scene kinds.
 */
namespace Game.Core.Scene
{
    //场景全局事件类型
    public static class SceneGlobalEventType
    {
        public const int CLOSE_ALL_SYSTEM_PANEL_EXCEPT_SPRCIFIC_PANEL = 1;
        public const int CLOSE_ALL_SUB_SCENE_EXCEPT_SPRCIFIC_SUB_SCENE = 2;
        public const int CHECK_GAMEOBJECT_WHEN_START = 3;
        public const int ON_PRELOGIN_DO = 4;
        public const int ON_SUB_SCENE_IS_DONE = 5;
        public const int ON_ACHV_READ = 33;
        public const int ON_SET_ACHV_NOTICE = 34;
        public const int ON_RECEIVE_ACHV_REWARD = 35;
        public const int ON_RECEIVE_ACHV_REWARD_ALL = 36;
        /// <summary>
        /// Listed last but valued 17, between 5 and 33; it also equals ON_SCENE_SWITCHED, which
        /// lives in a separate class.
        /// </summary>
        public const int ON_KEY_ESC_DOWN = 17;
    }

    public static class SceneManagerEventType
    {
        public const int ON_SCENE_SWITCHED = 17;
    }

    public enum SceneType
    {
        Main,
        Sub,
        Home,
    }
}
