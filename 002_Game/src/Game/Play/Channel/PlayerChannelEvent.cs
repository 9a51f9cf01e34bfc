/*
 * Event codes for PlayerChannel; CHANGE fires after ChannelNo is updated.
 */
using Game.Core.Event;
using System;

namespace Game.Play.Channel
{
    public class PlayerChannelEvent : EventBase
    {
        /// <summary> 当前频道改变 </summary>
        public const Int32 CHANGE = 1;
    }
}
