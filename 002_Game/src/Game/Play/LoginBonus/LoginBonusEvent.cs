/*
 * Event payload for the login bonus dispatcher, optionally carrying one untyped value exposed
 * through Value.
 */
using Game.Core.Event;

namespace Game.Play.LoginBonus
{
    public sealed class LoginBonusEvent : EventBase
    {
        object _value;

        public LoginBonusEvent()
            : base()
        {
        }

        public LoginBonusEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
