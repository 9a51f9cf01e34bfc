/*
 * An EventBase subclass used as the event type of PanelTransitions.Event; it carries one optional
 * object, set only in the constructor and null otherwise.
 */
using System;
using Game.Core.Event;


namespace Game.Gui.Panel
{
    public sealed class PanelTransitionsEvent : EventBase
    {

        private readonly Object _value;


        public PanelTransitionsEvent()
        {}

        public PanelTransitionsEvent(Object value)
        {
            _value = value;
        }


        public Object Value
        {
            get
            {
                return _value;
            }
        }
    }
}
