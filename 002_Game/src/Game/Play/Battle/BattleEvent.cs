/*
 * Battle event that can carry an integer error code, which stays zero with the parameterless
 * constructor.
 */
using Game.Core.Event;

namespace Game.Play.Battle
{
    public sealed class BattleEvent : Game.Core.Event.EventBase
    {
        public int errno;

        public BattleEvent()
        { }

        public BattleEvent(int arg1)
        {
            errno = arg1;
        }
    }
}
