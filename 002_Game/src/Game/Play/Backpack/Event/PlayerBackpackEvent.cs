/*
 * Backpack event carrying an optional RPC error and item information, with an update type code.
 */
using Game.Core.Event;
using Game.Backpack;

namespace Game.Play.Backpack.Event
{
    public class PlayerBackpackEvent : EventBase
    {
        public const int BACKPACK_UPDATE = 1;

        public BackpackRpcException rpcError { get; internal set; }
        public BPItemInfos items { get; internal set; }
    }
}
