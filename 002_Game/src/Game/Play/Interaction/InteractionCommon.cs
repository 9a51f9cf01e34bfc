/*
 * Interaction limits and client exception numbers. totalPlayTime is 30 for a full game.
 */
namespace Game.Play.Interaction
{
    public struct InteractionDefine
    {
        public const int totalPlayTime = 30;//完整游戏的总时间
    }

    public static class InteractionExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }
}
