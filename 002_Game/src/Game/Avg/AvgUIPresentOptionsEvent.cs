/*
 * Event object for the present options panel: SELECTED carries a Selected holding the chosen map
 * event ID in data, while SHOP is sent with no data.
 */
using Game.Core.Event;

namespace Game.Avg
{
    public class AvgUIPresentOptionsEvent : EventBase
    {
        public const int SELECTED = 1;
        public const int SHOP = 2;

        private object _eventData;

        public AvgUIPresentOptionsEvent() { }
        public AvgUIPresentOptionsEvent(object data)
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

        public class Selected
        {
            public int EventID;
        }
    }
}
