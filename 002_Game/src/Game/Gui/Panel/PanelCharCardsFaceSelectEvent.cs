/*
 * Event payload for the face selection panel. SELECT_CG_FACE carries the clicked item's index
 * boxed as object, while ENTER_DONE and CLICK_BACK_BTN carry none.
 */
using Game.Core.Event;

namespace Game.Gui.Panel
{
    public sealed class PanelCharCardsFaceSelectEvent : EventBase
    {
        private object _value;

        public PanelCharCardsFaceSelectEvent()
        {
        }

        public PanelCharCardsFaceSelectEvent(object value)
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
