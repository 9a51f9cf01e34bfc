// Stand-in for the game's server: the Statistic module (index 61), the ad-tracking log.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>The AdLogCode of each ad log, in the order they came.</summary>
        public List<uint> AdLogs = new List<uint>();
    }

    public static partial class PlayerModules
    {
        // Statistic (no request id): AdLogReq 0x01 [AdLogCode] is logged and gets no reply.
        private static rpc.Rpc Statistic(PlayerState p, Request req)
        {
            if (req.Cmd == 0x01 && req.Ints.Count > 0)
            {
                p.AdLogs.Add(req.Ints[0]);
            }
            return null;
        }
    }
}
