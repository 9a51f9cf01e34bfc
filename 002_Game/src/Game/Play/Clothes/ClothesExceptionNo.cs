/*
 * Client exception numbers for clothes RPCs: timeout, async failure, cooldown and unknown error.
 */
namespace Game.Play.Clothes
{
    public static class ClothesExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;
        public const int RPC_ASYNC_OP_ERROR = 17;
        public const int RPC_COOLDOWN_NOT_OVER = 32;
        public const int RPC_UNKNOWN_ERROR = 33;
    }
}
