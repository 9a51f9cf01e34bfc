/*
 * Event carrying the VrItem whose carry, locked or newest state changed; the constants name those
 * three event types.
 */
using Game.Backpack.Stash;
using Game.Core.Event;

namespace Game.Backpack.Event
{
    public class VrItemEvent : EventBase
    {
        public VrItemEvent(VrItem target)
        {
            this.target = target;
        }
        public VrItem target { get; private set; }
        public const int IS_CARRY_CHANGE = 1;
        public const int LOCKED_CHANGE = 2;
        public const int NEWEST_CHANGE = 3;
    }
}
