/*
 * Event object for PanelBilling. The constants are its event types, the nested classes are the
 * payloads for those types, and data holds the payload untyped; listeners cast it to the class
 * that matches the type. TO_MP_PREPAY is sent with null data.
 */
using Game.Core.Event;

namespace Game.Gui.Panel
{
    public class PanelBillingEvent : EventBase
    {
        public const int PLAY_TWEEN_GROUP_FINISHED = 1;
        public const int PURCHASE_PRODUCT = 2;
        public const int PURCHASE_CONSUME = 3;
        public const int TO_MP_PREPAY = 4;

        public class PlayTweenGroupFinished
        {
            public PanelBilling.TweenGroup tweenGroup;
        }

        public class PurchaseProduct
        {
            public string productID;
        }

        public class PurchaseConsume
        {
            public string productID;
        }

        private object _eventData;

        public PanelBillingEvent( object data )
        {
            _eventData = data;
        }

        public object data
        {
            get
            {
                return _eventData;
            }
        }
    }
}
