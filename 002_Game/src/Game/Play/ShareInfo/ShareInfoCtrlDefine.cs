
/*
 * Account and uid lookup RPC codes, with result and exception numbers.
 */
namespace Game.Play.ShareInfo
{
    /// <summary>
    /// Same name as Game.Play.Vip.RpcCmd, just as RpcErrorNo is; only the namespace tells them
    /// apart.
    /// </summary>
    public enum RpcCmd
    {
        AccReq=1,
        AccRply = 2,
        UidReq = 3,
        UidRply = 4
    }

    public enum RpcErrorNo
    {
        Success = 0,
        NotFound = 1,
        CooldownNotOver = 0xFF
    }

    public static class ShareInfoRpcExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int RPC_DECODE_ERROR = 34;
        public const int RPC_NOT_FOUND= 35;
    }
}
