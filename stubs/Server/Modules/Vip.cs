// Stand-in for the game's server: the Vip module (index 64), three VIP levels bought for gems, each running for a time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>Gems per VIP level 1 to 3 (the client's VipGem values).</summary>
        public long[] VipPrices = { 150, 300, 600 };
        /// <summary>How long a bought level runs; a level still running can't be bought again.</summary>
        public TimeSpan VipLifetime = TimeSpan.FromDays(30);
        /// <summary>When each bought level ends.</summary>
        public Dictionary<uint, DateTime> VipEnds = new Dictionary<uint, DateTime>();

        /// <summary>Whole seconds the level has left, 0 when it is not running.</summary>
        public long VipSecondsLeft(uint level)
        {
            DateTime end;
            return VipEnds.TryGetValue(level, out end) ? Math.Max(0, (long)(end - DateTime.UtcNow).TotalSeconds) : 0;
        }
    }

    public static partial class PlayerModules
    {
        private const uint VipInvalidLevel = 101;
        private const uint VipCurrNotEnough = 102;
        private const uint VipOverMaxDays = 104;
        private const uint CurrencyGem = 1;

        // Vip: StatusReq 0x01 -> StatusRply 0x03 [errno] ["[[level, seconds left], ...]"]; BuyReq 0x02 [level] ->
        // BuyRply 0x04 [errno, level, seconds left] (InvalidLevel: [errno, level]), then the gem push.
        private static rpc.Rpc Vip(PlayerState p, Request req)
        {
            switch (req.Cmd)
            {
                case 0x01:
                    return Reply(req, 0x03).U32(Success)
                        .Str("[" + string.Join(",", p.VipEnds.Keys.OrderBy(l => l).Select(l => string.Format("[{0},{1}]", l, p.VipSecondsLeft(l)))) + "]");
                case 0x02:
                {
                    uint level = req.Ints[0];
                    if (level < 1 || level > p.VipPrices.Length)
                    {
                        return Reply(req, 0x04).U32(VipInvalidLevel, level).Str();
                    }
                    if (p.VipSecondsLeft(level) > 0)
                    {
                        return Reply(req, 0x04).U32(VipOverMaxDays).Str();
                    }
                    if (!p.Withdraw(CurrencyGem, p.VipPrices[level - 1]))
                    {
                        return Reply(req, 0x04).U32(VipCurrNotEnough).Str();
                    }
                    p.VipEnds[level] = DateTime.UtcNow + p.VipLifetime;
                    return Reply(req, 0x04).U32(Success, level, (uint)p.VipSecondsLeft(level)).Str();
                }
                default:
                    return null;
            }
        }
    }
}
