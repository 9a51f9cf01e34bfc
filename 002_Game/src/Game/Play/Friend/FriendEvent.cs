/*
 * Payload for friend events. Each constructor fills just the fields it takes and leaves the others
 * at null or Success, so a listener must know from the event type which field is set. For example,
 * remove and accept events carry an errno and an account, search events a FriendStruct, and
 * set-assist events an AssistStruct.
 */
using Game.Core.Event;
using Game.Core.Common;
using Game.Friend;

namespace Game.Play.Friend
{
    /// <summary>
    /// 好友事件。
    /// </summary>
    public class FriendEvent : EventBase
    {
        public string _friendID = null;
        public FriendStruct _friendStruct = null;
        public AssistStruct _assistStruct = null;
        public FriendErrno _errno = FriendErrno.Success;

        public FriendEvent() : base() { }
        public FriendEvent(FriendErrno errno) : base() { _errno = errno; }
        public FriendEvent(string id) : base() { _friendID = id; }
        public FriendEvent(FriendErrno errno, string id) : base() { _errno = errno; _friendID = id; }
        public FriendEvent(FriendStruct friendStruct) : base() { _friendStruct = friendStruct; }
        public FriendEvent(FriendErrno errno, FriendStruct friendStruct) : base() { _errno = errno; _friendStruct = friendStruct; }
        public FriendEvent(FriendErrno errno, AssistStruct assistStruct) : base() { _errno = errno; _assistStruct = assistStruct; }
    }
}
