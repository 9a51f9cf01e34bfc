/*
 * Event raised by a BPUICarryItem, carrying the slot it concerns. The type codes say whether the
 * slot's item changed, was removed, or was long-pressed.
 */
using Game.Core.Event;

namespace Game.Backpack
{
    public class BPUICarryItemEvent : EventBase
    {
        #region Type
        //Update
        public const int UPDATE         = 1;
        public const int REMOVE         = 2;

        // 长按物体
        public const int ITEM_LONG_PRESS = 3;
        #endregion

        #region Constructor

        /// <summary>
        /// The target is fixed at construction and cannot be changed afterwards.
        /// </summary>
        public BPUICarryItemEvent(BPUICarryItem target)
        {
            this.target = target;
        }
        #endregion

        #region Property
        public BPUICarryItem target
        {
            get;
            private set;
        }
        #endregion

        #region Main

        #endregion
    }
}
