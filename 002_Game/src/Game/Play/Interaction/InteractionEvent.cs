/*
 * Interaction event whose type constants run from 1 to 4 and whose single payload, intArg, is 0
 * unless given.
 */
using Game.Core.Event;
using Game.Core.Common;

namespace Game.Play.Interaction
{
    public class InteractionEvent : EventBase
    {
        public const int SCORE_ON_CHANGE = 1;
        public const int DATA_READY = 2;
        public const int RECEIVE_RESULT = 3;
        public const int NO_PERMISSION = 4;
        public int intArg = 0;

        public InteractionEvent() : base() { }
        public InteractionEvent(int arg) : base() { intArg = arg; }
    }
}
