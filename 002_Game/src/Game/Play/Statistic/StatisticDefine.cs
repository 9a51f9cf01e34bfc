
/*
 * Ad log step codes, exception numbers and a single RPC command for statistics.
 */
namespace Game.Play.Statistic
{
    public enum AdLogCode
    {
        /// <summary>
        /// Codes 1 to 13 without gaps, with Install first and SecondRound last.
        /// </summary>
        Install=1,
        FirstLogin=2,
        Nickname=3,
        StartStory=4,
        PV=5,
        Tutorual=6,
        SelectChar=7,
        CharStory=8,
        Game=9,
        FirstYear=10,
        SecondYear=11,
        Finale=12,
        SecondRound=13
    }

    public static class StatisticExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;

    }

    public enum StatisticRpcCmd
    {
        /// <summary>
        /// Only a request code is listed, with no reply.
        /// </summary>
        AdLogReq=1,
    }
}
