/*
 * Timeout values, an event code, error codes and a yieldable interface for asynchronous
 * operations; because the interface extends IEnumerator, an operation can be yielded from a
 * coroutine and then checked through IsDone and Error.
 */
using System.Collections;
using Game.Core.Common;

namespace Game.Core.Async
{
    public static class AsyncOpDefine
    {
        public const float WITHOUT_TIMEOUT = 0f;
        public const float DEFAULT_TIMEOUT = 7f;
        public const float DEFAULT_LOCAL_TIMEOUT = 30f;
        public const int MAX_MANAGED_COUNT = 1024;
    }

    public static class AsyncOpEventType
    {
        public const int ERROR_CAPTURED = 1;
    }

    public static class AsyncOpExceptionNo
    {
        public const int GENERATE_ID_ERROR = 1;
        public const int EXECUTE_OP_ERROR = 2;
        public const int TOO_MANY_OPS = 3;
        public const int OP_TIMEOUT = 4;
    }

    public interface IAsyncOpYieldable : IEnumerator
    {
        bool IsDone { get; }
        ExceptionBase Error { get; }
    }
}
