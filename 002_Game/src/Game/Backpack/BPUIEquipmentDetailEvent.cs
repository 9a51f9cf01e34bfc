/*
 * Event raised by BPUIEquipmentDetail. The type codes mean a lock toggle was requested, the popup
 * finished closing, or deletion of the shown item was requested.
 */
using Game.Core.Event;

namespace Game.Backpack
{
    public class BPUIEquipmentDetailEvent : EventBase
    {
        #region Type
        public const int LOCK_CHANGE    = 1;
        public const int CLOSE          = 2;
        public const int DELETE_ITEM    = 3;
        #endregion

        #region Constructor

        /// <summary>
        /// Used for CLOSE, which leaves target null and isLock false.
        /// </summary>
        public BPUIEquipmentDetailEvent()
        {

        }

        public BPUIEquipmentDetailEvent(BPUIEquipmentDetail target)
        {
            this.target = target;
        }

        /// <summary>
        /// Used for LOCK_CHANGE. isLock is the lock state being requested, not the item's current
        /// one.
        /// </summary>
        public BPUIEquipmentDetailEvent(BPUIEquipmentDetail target , bool isLock)
        {
            this.target = target;
            this.isLock = isLock;
        }
        #endregion

        #region Property
        public BPUIEquipmentDetail target
        {
            get;
            private set;
        }

        /// <summary>
        /// Only the two-argument constructor sets this. Events built any other way report false.
        /// </summary>
        public bool isLock
        {
            get;
            private set;
        }
        #endregion

        #region Main
        #endregion
    }
}
