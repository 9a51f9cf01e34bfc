/*
 * Status and purchase RPC codes for VIP, their result codes, and the matching exception numbers.
 */
using System.Net.Sockets;

namespace Game.Play.Vip
{
    public enum RpcCmd
    {
        /// <summary>
        /// The status pair sits at 1 and 2, the purchase pair at 0x0B and 0x0C.
        /// </summary>
        StatusReq = 0x01,
        StatusRply = 0x02,

        BuyReq = 0x0B,
        BuyRply = 0x0C
    }

    public enum RpcErrorNo
    {
        Success = 0x00,
        UndefinedError = 0x01,
        InvalidLevel = 0x02,
        CurrNotEnough = 0x10,
        CurrWithdrawFault = 0x11,
        OverMaxDays = 0x20,
        CooldownNotOver = 0xFF
    }

    public static class VipRpcExceptionNo
    {
        /// <summary>
        /// The result codes line up by name with 49 to 52: InvalidLevel 2 gives 49, CurrNotEnough
        /// 0x10 gives 50, and OverMaxDays 0x20 gives 52.
        /// </summary>
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int RPC_DECODE_ERROR = 34;
        public const int RPC_INVALID_LEVEL = 49;
        public const int RPC_CURR_NOT_ENOUGH = 50;
        public const int RPC_CURR_WITHDRAW_FAULT = 51;
        public const int RPC_OVER_MAX_DAYS = 52;
    }
}
