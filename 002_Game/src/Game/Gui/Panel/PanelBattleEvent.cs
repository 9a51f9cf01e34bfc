/*
 * Event object for the battle panel that carries one optional untyped value, read back through
 * Value.
 */
using Game.Core.Event;

namespace Game.Gui.Panel
{
    public sealed class PanelBattleEvent : EventBase
    {
        private object _value;

        public PanelBattleEvent()
        {
        }

        public PanelBattleEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
