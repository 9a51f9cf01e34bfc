/*
 * Carries refine panel requests to outside listeners as event ids plus payload classes that hold
 * the item, any consumed items and a reply callback.
 */
namespace Game.Gui.Panel
{
    using System;
    using Game.Core;
    using Game.Core.Event;
    using Game.Backpack;
    using Game.Backpack.Stash;
    using Game.Backpack.Refine;
    
    public class PanelRefineEvent : EventBase
    {
        public const int SWITCH_BACKPACK    = 1;
        public const int REFINE_CONFIRM     = 2; //强化请求事件
        public const int REFINE_ROLLBACK    = 4; //强化退款请求事件

        public class RefineConfirm
        {
            public VrItem item;
            public VrItem[] consumeItems;
            public Action<RefineResult, VrItem, VrItem> cb;
        }

        public class RefineRollback
        {
            public VrItem item;
            public Action<VrItem> cb;
        }

        private object _eventData;
        /// <summary>
        /// The payload is stored as an object, so listeners cast data to RefineConfirm or
        /// RefineRollback according to the event id; SWITCH_BACKPACK is sent with null.
        /// </summary>
        public PanelRefineEvent(object data)
        {
            _eventData = data;
        }

        public object data
        {
            get { return _eventData; }
        }
    }
}
