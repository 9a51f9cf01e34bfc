/*
 * Check interval, event, exception, command and result codes for the token exchange system.
 */
namespace Game.Play.TokenSystem
{
    public static class TokenSystemDefine
    {
        public const float DEFAULT_CHECK_IVAL = 1.1f;
    }

    public static class TokenSystemEventType
    {
        public const int GET_EXCHANGE_DATA = 1;
        public const int BUY_FINISH = 2;
        public const int REMOVE_EXCHANGE_DATA = 3;
        public const int ADD_TOKEN_COUNT = 4;

    }

    public static class TokenSystemExceptionNo
    {
        /// <summary>
        /// Exceptions 34 to 38 follow the result codes in order, but not by a fixed offset:
        /// DontHaveDesignData 2 gives 34, while NoEnableData 0x11 (17) gives 37.
        /// </summary>
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int DONT_HAVE_DESIGN_DATA = 34;
        public const int ADD_ITEM_FAILURE = 35;
        public const int GAVE_REWARD = 36;
        public const int NO_ENABLE_DATA = 37;
        public const int TOKEN_CONUT_NOT_ENOUGH = 38;
    }

    public enum TokenSystemRpc
    {
        /// <summary>
        /// Requests and replies pair at 1 and 2 and at 3 and 4; 0x06 and 0x08 appear without a
        /// request code beside them.
        /// </summary>
        GetTokenExchangeReq = 0x01,
        GetTokenExchangeReply = 0x02,
        GetTokenRewardReq = 0x03,
        GetTokenRewardReply = 0x04,
        RemoveEnableExchangeReply = 0x06,
        AddTokenCount=0x08
    }

    public enum TokenSystemRpcErrno
    {
        Success = 0x00,
        DontHaveDesignData = 0x02,
        AddItemFailure = 0x3,
        GaveReward = 0x04,
        NoEnableData = 0x11,
        TokenConutNotEnough = 0x12,
        CooldownNotOver = 0xFF
    }
}
