/*
 * Effect error codes 1 through 5 for controller setup, builder timeouts and errors, and internal
 * failures.
 */
namespace Game.Core.Fx
{
    public static class FxExceptionNo
    {
        public const int CTRL_INITIATE_FAILED = 1;
        public const int BUILDER_ASYNC_OP_TIMEOUT = 2;
        public const int BUILDER_ASYNC_OP_ERROR = 3;
        public const int INTERNAL_ASSET_ERROR = 4;
        public const int INTERNAL_UNHANDLED_ERROR = 5;
    }
}
