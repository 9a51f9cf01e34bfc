/*
 * Forwards each friend client command to PlayerFriend, casting the raw number to FriendRpcCmd and
 * passing the string arguments as undecoded byte arrays.
 */
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using Game.Play;

namespace SolbeNix
{
    public sealed class PlayerFriendClientCmd : PlayerFriendClientCmdRT
    {
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<byte[]> p4)
        {
            SingletonBase<Player>.Instance.PlayerFriend.OnClientCmdReceived((Game.Play.Friend.FriendRpcCmd)p1, p2, p3, p4);
        }
    }
}
