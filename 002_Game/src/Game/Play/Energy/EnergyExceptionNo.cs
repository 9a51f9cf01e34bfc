/*
 * Client exception numbers for energy RPCs, using the same values that other modules use for these
 * failures.
 */
namespace Game.Play.Energy
{
    public static class EnergyExceptionNo
    {
        public const int RPC_ASYNC_OP_TIMEOUT = 16;           //异步事件超时
        public const int RPC_ASYNC_OP_ERROR = 17;             //异步RPC请求失败
        public const int RPC_COOLDOWN_NOT_OVER = 32;          //冷却时间未结束
        public const int RPC_UNKNOWN_ERROR = 33;              //未知错误
    }
}
