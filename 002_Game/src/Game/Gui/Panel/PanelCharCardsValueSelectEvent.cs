/*
 * Event payload for the value selection panel. CLICK_STORE_BTN carries the chosen card's ValueType
 * boxed as object, while ENTER_DONE and CLICK_BACK_BTN carry none.
 */
using Game.Core.Event;
using Game.Play.Attrs;
using Game.Play.CommonInfo;

namespace Game.Gui.Panel
{
    public sealed class PanelCharCardsValueSelectEvent : EventBase
    {
        private object _value;

        public PanelCharCardsValueSelectEvent()
        {
        }

        public PanelCharCardsValueSelectEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get
            {
                return _value;
            }
        }
    }
}
