/*
 * Channel limits and the client exception numbers for channel RPCs.
 */
namespace Game.Play.Channel
{
    public struct ChannelDefine
    {
        /// <summary>
        /// Fixed values: 50 for channel capacity and 2 for the channel request cooldown.
        /// </summary>
        public const int MAX_CAPACITY = 50;
        public const int CHANNEL_REQUEST_CD = 2;
    }

    public static class ChannelRpcExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int RPC_DECODE_ERROR = 34;
        /// <summary>
        /// 49 and 50 share their names with the ChannelUnenterable and ChannelAllFull reply errors,
        /// but not their values.
        /// </summary>
        public const int RPC_UNENTERABLE = 49;
        public const int RPC_ALL_FULL = 50;
    }
}
