/*
 * Numeric codes for the Avg RPC exchange: exception numbers used on the client, the command
 * identifiers sent on the wire, and the error values a reply can carry.
 */
namespace Game.Play.Avg
{
    public static class AvgRpcExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int RPC_DECODE_ERROR = 34;
    }
    public enum AvgRpcCmd
    {
        RecoredReq = 0x01,
        DataReq = 0x11,
        DataRply = 0x12,
    }

    public enum AvgRpcError
    {
        Success,
        /// <summary>
        /// 0xff is 255, well apart from Success at 0, so the cooldown error cannot collide with any
        /// ordinary code added after Success.
        /// </summary>
        CooldownNotOver = 0xff,
    }
}
