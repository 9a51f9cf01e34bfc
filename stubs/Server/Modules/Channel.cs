// Stand-in for the game's server: the Channel module (index 9), the chat channel the player is in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>The channel the player is in.</summary>
        public uint ChannelNo = 1;
        /// <summary>The open channels and how many other players are in each.</summary>
        public SortedDictionary<uint, uint> ChannelOthers = new SortedDictionary<uint, uint> { { 1, 0 }, { 2, 0 }, { 3, 0 } };
        /// <summary>When each channel request (by cmd) was last served.</summary>
        public Dictionary<uint, DateTime> ChannelRequestTimes = new Dictionary<uint, DateTime>();
    }

    public static partial class PlayerModules
    {
        private const uint ChannelExecuteSuccess = 1;
        private const uint ChannelMaxCapacity = 50;
        private static readonly TimeSpan ChannelRequestCooldown = TimeSpan.FromSeconds(2);
        private const uint ChannelChnoInvalid = 0x01;
        private const uint ChannelUnenterable = 0x12;
        private const uint ChannelChangeToSame = 0x22;
        private const uint ChannelCooldownNotOver = 0xFF;

        // Channel (no request id): CntReq 0x41 -> CntRply 0x42 [1] ["[[channel, players], ...]"];
        // ChangeReq 0x61 [channel] -> ChangeRply 0x62 [1], then UpdateChno 0x31 [channel] is pushed.
        // A refusal is [0, errno]; the same request again within 2 seconds is refused with 0xFF.
        private static rpc.Rpc Channel(PlayerState p, Request req)
        {
            if (req.Cmd != 0x41 && req.Cmd != 0x61)
            {
                return null;
            }
            DateTime now = DateTime.UtcNow;
            DateTime last;
            if (p.ChannelRequestTimes.TryGetValue(req.Cmd, out last) && now - last < ChannelRequestCooldown)
            {
                return ChannelReply(req.Cmd + 1, 0, ChannelCooldownNotOver).Str();
            }
            p.ChannelRequestTimes[req.Cmd] = now;
            if (req.Cmd == 0x41)
            {
                IEnumerable<string> pairs = p.ChannelOthers.Select(c =>
                    string.Format("[{0},{1}]", c.Key, c.Value + (c.Key == p.ChannelNo ? 1 : 0)));
                return ChannelReply(0x42, ChannelExecuteSuccess).Str("[" + string.Join(",", pairs) + "]");
            }
            uint chno = req.Ints.Count > 0 ? req.Ints[0] : 0;
            uint others;
            if (!p.ChannelOthers.TryGetValue(chno, out others))
            {
                return ChannelReply(0x62, 0, ChannelChnoInvalid).Str();
            }
            if (chno == p.ChannelNo)
            {
                return ChannelReply(0x62, 0, ChannelChangeToSame).Str();
            }
            if (others >= ChannelMaxCapacity)
            {
                return ChannelReply(0x62, 0, ChannelUnenterable).Str();
            }
            p.ChannelNo = chno;
            p.Push(ChannelReply(0x31, chno).Str());
            return ChannelReply(0x62, ChannelExecuteSuccess).Str();
        }

        private static rpc.Rpc ChannelReply(uint cmd, params uint[] ints)
        {
            return new rpc.Rpc { index = 10 }.U32(cmd).U32(ints);
        }
    }
}
