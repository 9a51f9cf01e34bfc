/*
 * Friend panel event carrying an optional untyped payload in Value; the parameterless constructor
 * leaves it null.
 */
namespace Game.Gui.Panel
{
    public sealed class PanelFriendEvent : Core.Event.EventBase
    {
        private object _value;

        public PanelFriendEvent()
        {
        }

        public PanelFriendEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
