/*
 * An EventBase subclass that carries one optional object, set only in the constructor and read
 * through Value; the parameterless form leaves it null.
 */
using System;
using Game.Core.Event;


namespace Game.Gui.Panel
{
    public sealed class PanelStoreEvent : EventBase
    {

        private readonly Object _value;


        public PanelStoreEvent()
        {}

        public PanelStoreEvent(Object value)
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
