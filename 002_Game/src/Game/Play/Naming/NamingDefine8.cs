
/*
 * Name width limits, exception numbers and RPC codes for naming. The submit codes 0x10 and 0x11 do
 * not follow the ends-in-1-and-2 pattern used elsewhere.
 */
namespace Game.Play.Naming
{
    public static class NamingDefine
    {
        /// <summary>
        /// Lower and upper name width bounds, 2 and 16.
        /// </summary>
        public const int MIN_NAME_WIDTH = 2;
        public const int MAX_NAME_WIDTH = 16;
    }

    public static class NamingExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int INVALID_NAME = 18;
        public const int INVALID_NAME_WIDTH = 19;

        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }

    public enum NamingRpcCmd
    {
        RetrieveRequest = 0x01,
        RetrieveReply = 0x02,
        SubmitRequest = 0x10,
        SubmitReply = 0x11
    }

    public enum NamingRpcErrno
    {
        /// <summary>
        /// 0xFF for CooldownNotOver matches the result enums of the other modules.
        /// </summary>
        Success = 0x00,
        InvalidName = 0x10,
        AlreadyNamed = 0x11,
        CooldownNotOver = 0xFF
    }
}
