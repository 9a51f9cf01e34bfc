/*
 * Event object for the breakthrough panel with one type, EVENT_LEAVE_FINISHED, and an optional
 * untyped value.
 */
using Game.Core.Event;

namespace Game.Gui.Panel
{
    public sealed class PanelBreakThroughEvent : EventBase
    {
        public const int EVENT_LEAVE_FINISHED = 1;

        private object _value;

        public PanelBreakThroughEvent()
        {
        }

        public PanelBreakThroughEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
