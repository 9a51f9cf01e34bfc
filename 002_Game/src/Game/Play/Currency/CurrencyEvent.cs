/*
 * EventArgs is untyped; PlayerCurrency puts either a BalanceChangedEventArgs or a PrepaidEventArgs
 * in it, so listeners cast according to the event type.
 */
using Game.Core.Event;

namespace Game.Play.Currency
{
    /// <summary>
    /// Represent an event of PlayerCurrency. :)
    /// </summary>
    public sealed class CurrencyEvent : EventBase
    {
        public CurrencyEvent(object eventArgs = null)
        {
            EventArgs = eventArgs;
        }

        public object EventArgs
        {
            get;
            private set;
        }
    }
}
