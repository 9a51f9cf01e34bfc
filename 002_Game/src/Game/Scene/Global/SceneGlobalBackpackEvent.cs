/*
 * Event id the backpack helper dispatches when the user picks the backpack.
 */
using Game.Core.Event;

namespace Game.Scene.Global
{
    public class SceneGlobalBackpackEvent : EventBase
    {
        public const int SWITCH_BACKPACK = 1;
    }
}
