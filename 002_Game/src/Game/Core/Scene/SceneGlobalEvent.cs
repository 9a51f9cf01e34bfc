using Game.Core.Event;

namespace Game.Core.Scene
{
    /// <summary>
    /// Event of SceneGlobal; the types are the constants of SceneGlobalEventType.
    /// </summary>
    public sealed class SceneGlobalEvent : EventBase
    {
        public SceneGlobalEvent()
        {
        }

        /// <summary>
        /// Carries the sub scene name, panel or scene the event is about.
        /// </summary>
        public SceneGlobalEvent(object eventArgs)
        {
            EventArgs = eventArgs;
        }

        public object EventArgs { get; private set; }
    }
}
