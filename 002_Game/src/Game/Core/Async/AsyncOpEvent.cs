using System;

namespace Game.Core.Async
{
    /// <summary>
    /// 异步操作事件
    /// </summary>
    public sealed class AsyncOpEvent : Event.EventBase
    {
        /// <summary>
        /// Wraps any event payload, such as AsyncOpErrorCapturedEventArgs.
        /// </summary>
        public AsyncOpEvent(object eventArgs = null)
        {
            EventArgs = eventArgs;
        }

        /// <summary>
        /// 事件参数
        /// </summary>
        public object EventArgs { get; private set; }
    }

    /// <summary>
    /// 异步操作捕获异常事件参数
    /// </summary>
    public class AsyncOpErrorCapturedEventArgs
    {
        /// <summary>
        /// 异步操作Id
        /// </summary>
        public ulong Id { get; set; }

        /// <summary>
        /// 异常对象
        /// </summary>
        public Common.ExceptionBase Error { get; set; }
    }
}
