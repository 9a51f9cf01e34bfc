/*
 * Event carrying a scene name and an animation time in seconds, with integer codes 2 to 4 defined
 * alongside it.
 */
using Game.Core.Event;

namespace Game.Education.Event
{
    public class EduScriptEvent : EventBase
    {
        public const int LOAD_PROGRESS = 2;
        public const int PLAY_PRECOMPLETE = 3;
        public const int PLAY_COMPLETE = 4;
        public string SceneName
        {
            private set;
            get;
        }
        public float AnimationSeconds
        {
            private set;
            get;
        }

        /// <summary>
        /// Without a time, AnimationSeconds is 0.
        /// </summary>
        public EduScriptEvent(string sceneName) : this(sceneName, 0f)
        {}

        public EduScriptEvent(string sceneName, float animationSeconds)
        {
            SceneName           = sceneName;
            AnimationSeconds    = animationSeconds;
        }
    }
}
