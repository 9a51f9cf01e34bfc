/*
 * Event argument for panel schedule notifications; it carries an optional payload object, set only
 * through the constructor and read back through Value.
 */
using Game.Core.Event;

namespace Game.Gui.Panel
{
    public sealed class PanelScheduleEvent : EventBase
    {
        public PanelScheduleEvent()
            : base()
        {
        }
        public PanelScheduleEvent(object value)
            : base()
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }

        private object _value;
    }
}
