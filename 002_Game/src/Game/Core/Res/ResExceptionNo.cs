/*
 * Resource error codes 1 through 6 for async timeout, error or abort, and asset load, build or
 * cast failures.
 */
namespace Game.Core.Res
{
    public static class ResExceptionNo
    {
        public const int ASYNC_OP_TIMEOUT = 1;
        public const int ASYNC_OP_ERROR = 2;
        public const int ASYNC_OP_ABORT = 3;
        public const int ASSET_LOAD_ERROR = 4;
        public const int RESOURCE_BUILD_ERROR = 5;
        public const int RESOURCE_CAST_ERROR = 6;
    }
}
