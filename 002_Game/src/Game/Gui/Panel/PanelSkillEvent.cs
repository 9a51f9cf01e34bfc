/*
 * Carries up to three untyped values as an event derived from EventBase; one of three constructors
 * sets them once, and read-only properties return them.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Gui.Panel
{
    public sealed class PanelSkillEvent : EventBase
    {
        /// <summary>
        /// Only the constructors assign these fields, so any value not passed keeps its default of
        /// null.
        /// </summary>
        object _value1;
        object _value2;
        object _value3;
        public PanelSkillEvent(object value1)
        {
            _value1 = value1;
        }
        /// <summary>
        /// Value3 stays null with this constructor.
        /// </summary>
        public PanelSkillEvent(object value1, object value2)
        {
            _value1 = value1;
            _value2 = value2;
        }
        public PanelSkillEvent(object value1, object value2, object value3)
        {
            _value1 = value1;
            _value2 = value2;
            _value3 = value3;
        }

        /// <summary>
        /// Each property returns an object, so readers must cast it to the type the sender stored.
        /// </summary>
        public object Value1
        {
            get
            {
                return _value1;
            }
        }

        public object Value2
        {
            get
            {
                return _value2;
            }
        }

        public object Value3
        {
            get
            {
                return _value3;
            }
        }

    }
}
