/*
 * Event payload for the mail dispatcher, optionally carrying one untyped value, such as a mail
 * index or a list of indices.
 */
using Game.Core.Event;

namespace Game.Play.Mail
{
    public sealed class MailEvent : EventBase
    {
        object _value;

        public MailEvent()
            : base()
        {
        }

        public MailEvent(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
