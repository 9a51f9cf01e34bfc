/*
 * Shared enums and limits for player common info: event hint kinds, rank levels, caps, the revert
 * fee, and client exception numbers.
 */
namespace Game.Play.CommonInfo
{
    //枚举
    public enum EventHintType
    {
        //培育高嶺ノ`柚子的人気度
        Main = 1,
        //培育高嶺ノ`柚子的能力
        Char = 2,
    }

    /// <summary>
    /// Ranks run from 1 for D to 6 for SS, so MAX_RANK equals the SS value.
    /// </summary>
    public enum RankDefine
    {
        D = 1,
        C = 2,
        B = 3,
        A = 4,
        S = 5,
        SS = 6,
    }

    public struct CommonDefine
    {
        //羁绊的上限
        public const int MAX_RELATIONSHIP = 1000;
        //等级上限
        public const int MAX_LEVEL = 60;
        //段位上限
        public const int MAX_RANK = 6;
        //悔棋
        public const int REVERT_FEE = 100;
    }

    public static class CommonInfoExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }
}
