
/*
 * Event, exception, command and result codes for character ownership RPCs, in request and reply
 * pairs.
 */
namespace Game.Play.Ownership
{
    public static class OwnershipEventType
    {
        /// <summary>
        /// Event numbers 1 to 5; BUY_CHARACTER_ERROR is a separate event from BUY_CHARACTER.
        /// </summary>
        public const int GET_OWNERSHIP_DATA = 1;
        public const int BUY_CHARACTER = 2;
        public const int BUY_CHARACTER_ERROR = 3;
        public const int GET_CGS = 4;
        public const int POLL_FINISH = 5;
    }

    public static class OwnershipExcptionNo
    {
        /// <summary>
        /// Each exception number from 34 up is the OwnershipRpcErrno value of the same name plus
        /// 33: GemNotEnough 2 gives GEM_NOT_ENOUGH 35, and AlreadyHaveClothes 6 gives 39.
        /// </summary>
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
        public const int ALREADY_HAVE_CHARACTER = 34;
        public const int GEM_NOT_ENOUGH = 35;
        public const int GEM_WITHDRAW_FAILURE = 36;
        public const int NOT_HAVE_DEFAULT_CLOTHES = 37;
        public const int SD_CLOTHES_DESIGN_ERROR = 38;
        public const int ALREADY_HAVE_CLOTHES = 39;

    }

    public enum OwnershipRpcCmd
    {
        GetOwnershipReq = 0x01,
        GetOwnershipReply = 0x02,
        BuyCharacterReq = 0x03,
        BuyCharacterReply = 0x04,
        GetCgsReq = 0x05,
        GetCgsReply = 0x06,
        PollCgsReq = 0x07,
        PollCgsReply = 0x08,

        /// <summary>
        /// The reply is hex 0x10, decimal 16, not 9 plus 1, so the values 10 to 15 are unused.
        /// </summary>
        PollOwnershipReq = 0x09,
        PollOwnershipReply = 0x10,
    }

    public enum OwnershipRpcErrno
    {
        Success = 0x00,
        AlreadyHaveCharacter = 0x01,
        GemNotEnough = 0x02,
        GemWithdrawFailure = 0x03,
        NotHaveDefaultClothes = 0x04,
        SdClothesDesignError = 0x05,
        AlreadyHaveClothes = 0x06,
        CooldownNotOver = 0xFF
    }
}
