/*
 * Immutable payload for mission-module events that carries two untyped values, and the
 * parameterless constructor leaves both null; in PlayerMission, AssistPoke is the one dispatch
 * that sets Value1, to the poked slot.
 */
using Game.Core.Event;

namespace Game.Play.Mission
{
    public sealed class MissionEvent : EventBase
    {
        private readonly object _value1;

        private readonly object _value2;

        public MissionEvent()
        {
        }

        public MissionEvent(object value1, object value2)
        {
            _value1 = value1;
            _value2 = value2;
        }


        public object Value1
        {
            get { return _value1; }
        }

        public object Value2
        {
            get { return _value2; }
        }
    }
}
