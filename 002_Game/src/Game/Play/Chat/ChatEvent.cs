/*
 * Event payload for chat events; carries one optional value, which is null when built with no
 * argument.
 */
using Game.Core.Common;
using Game.Core.Event;
using Game.Play;

namespace Game.Play.Chat
{
    public sealed class ChatEvent : EventBase
    {
        private object _value;

        public ChatEvent() { }
        public ChatEvent(object value) { _value = value; }

        public object Value {
            get { return _value; }
        }
    }
}
