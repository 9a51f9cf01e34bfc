/*
 * Defines the error codes for async operations and turns each code into its message text.
 */
namespace Game.Core.Async
{
    /// <summary>
    /// 异步操作抛出的异常
    /// </summary>
    public sealed class AsyncOpException : Common.ExceptionBase
    {
        public const int ID_FAILURE = 1; // 生成ID失败
        public const int EXECUTION_FAILURE = 2; // 执行失败
        public const int POOL_FULL = 3; // 管理池已满
        public const int TIMEOUT = 4; // 操作超时

        public AsyncOpException(int no, params object[] args)
            : base(no, args)
        { }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case ID_FAILURE:
                    return "Failed to generate an unique ID";
                case EXECUTION_FAILURE:
                    // The message for this code reads args[0], which Execute and MoveNext fill
                    // with the caught exception's text.
                    return string.Format("Failed to execute async operation: {0}", args[0]);
                case POOL_FULL:
                    return "Too many async operations in managed pool";
                case TIMEOUT:
                    return "Async operation timeout";
                default:
                    // Unknown codes give an empty message.
                    return string.Empty;
            }
        }
    }
}
