/*
 * Event object for the gacha panel; it can carry one untyped value, set only through the
 * constructor and read through Value.
 */
using System;

using Game.Core.Event;

namespace Game.Gui.Panel
{
    /// <summary>
    /// PanelGacha 內部事件
    /// </summary>
    public sealed class PanelGachaEvent : EventBase
    {
        public enum Type
        {
            UnlockClick = 1,
            OpenCardDone = 2,
            GotoBackpack = 3,
            OpenAndCloseGacha = 4,
        }

        // Fields
        private object _value;        

        // Constructors
        public PanelGachaEvent()
        {

        }

        /// <summary>
        /// Value stays null with the parameterless constructor, which every dispatch in PanelGacha
        /// uses.
        /// </summary>
        public PanelGachaEvent(object value)
        {
            _value = value;
        }

        // Properties
        public object Value
        {
            get
            {
                return _value;
            }
        }
    }
}
