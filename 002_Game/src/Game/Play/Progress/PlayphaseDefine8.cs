/*
 * Play phase ids, the single progress RPC pair, and its result and exception codes.
 */
using System;
using System.Net.Sockets;

namespace Game.Play.Progress
{
    public enum ProgressPhase
    {
        /// <summary>
        /// Phases 1 to 9 are contiguous; Finale is 0xFF, decimal 255, which leaves 10 to 254 free.
        /// </summary>
        Home = 0x01,
        Edu = 0x02,
        Avg = 0x03,
        Map = 0x04,
        Battle = 0x05,
        Interaction = 0x06,
        Competition=0x07,
        Store=0x08,
        HomeAvg=0x09,
        Finale = 0xFF
    }

    public enum ProgressRpcCmd
    {
        ProgressReq = 0x01,
        ProgressRply = 0x02
    }

    public enum ProgressRpcError
    {
        Success=0x00,
        CooldownNotOver=0xFF,
    }

    public static class ProgressRpcExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        /// <summary>
        /// 48 lies outside the 16, 17, 32 and 33 set shared with the other modules.
        /// </summary>
        public const int RPC_INVALID_PHASE = 48;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }
}
