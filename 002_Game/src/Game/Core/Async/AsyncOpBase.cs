/*
 * Base class for polled asynchronous operations that can be yielded from a coroutine. Execute runs
 * OnExecute once, and each MoveNext call runs OnTick at most once per frame until Done latches
 * completion. An exception from either hook ends the operation with EXECUTION_FAILURE. Done is
 * where errors and the timeout flag are recorded.
 */
using System;
using System.Collections;

namespace Game.Core.Async
{
    public abstract class AsyncOpBase : IEnumerator, IAsyncOpYieldable
    {
        private float _lastTickTime;
        private bool _done;

        /// <summary>
        /// 初始化异步操作
        /// </summary>
        /// <param name="timeout">超时时间, 小于等于0时表示不会超时</param>
        public AsyncOpBase(ulong id, float timeout)
        {
            // Starting from the current frame time means a MoveNext in the creating frame does not
            // tick.
            _lastTickTime = UnityEngine.Time.time;
            _done = false;

            Id = id;
            HasDeadline = (timeout > 0f) ? true : false;
            // Computed even when no timeout applies, but meaningful only with HasDeadline. For a
            // timeout of 7 at realtime 10 s, Deadline is 17 s.
            Deadline = UnityEngine.Time.realtimeSinceStartup + timeout;
            IsExecuted = false;
            InternalError = null;
            TimeOut = false;
        }

        /// <summary>
        /// 异步操作ID
        /// </summary>
        public ulong Id { get; private set; }

        /// <summary>
        /// 是否含有截面
        /// </summary>
        public bool HasDeadline { get; private set; }

        /// <summary>
        /// 截面时间
        /// </summary>
        public float Deadline { get; private set; }

        /// <summary>
        /// 异步操作是否完成
        /// </summary>
        public bool IsDone
        {
            // Reading IsDone goes through MoveNext, so it may run OnTick.
            get { return !MoveNext(); }
        }

        /// <summary>
        /// 异步操作是否已经执行
        /// </summary>
        public bool IsExecuted { get; private set; }

        /// <summary>
        /// 异步操作异常信息
        /// </summary>
        public virtual Common.ExceptionBase Error
        {
            get { return InternalError; }
        }

        protected AsyncOpException InternalError { get; private set; }

        /// <summary>
        /// 异步操作是否超时
        /// </summary>
        public bool TimeOut { get; private set; }

        /// <summary>
        /// 异步操作完成
        /// </summary>
        /// <param name="error">异常对象</param>
        public void Done(AsyncOpException error = null)
        {
            // Only the first call counts; later errors are ignored.
            if (_done) return;

            _done = true;
            InternalError = error;

            // 这块有点晦涩... 为了不引入多余的代码
            if (InternalError != null && InternalError.No == AsyncOpException.TIMEOUT)
            {
                TimeOut = true;
            }
        }

        /// <summary>
        /// 执行异步操作
        /// </summary>
        /// <param name="args">参数</param>
        public void Execute(params object[] args)
        {
            if (_done) return;
            if (IsExecuted) return;

            try
            {
                OnExecute(args);
            }
            catch (Exception e)
            {
                Done(new AsyncOpException(AsyncOpException.EXECUTION_FAILURE, e.ToString()));
            }

            // Set even when OnExecute threw, so Execute never runs twice.
            IsExecuted = true;
        }

        /// <summary>
        /// 当异步操作执行时回调的方法
        /// </summary>
        /// <param name="args">参数</param>
        protected virtual void OnExecute(params object[] args)
        { }

        /// <summary>
        /// 当异步操作轮询时回调的方法
        /// </summary>
        protected virtual void OnTick()
        { }

        public object Current
        {
            // Always null; progress is driven only by MoveNext.
            get { return null; }
        }

        public bool MoveNext()
        {
            // Comparing against Time.time makes repeated calls in one frame tick only once, and an
            // exception in OnTick ends the operation instead of escaping.
            if (!_done && _lastTickTime != UnityEngine.Time.time)
            {
                _lastTickTime = UnityEngine.Time.time;
                try
                {
                    OnTick();
                }
                catch (Exception e)
                {
                    Done(new AsyncOpException(AsyncOpException.EXECUTION_FAILURE, e.ToString()));
                }
            }
            return !_done;
        }

        public void Reset()
        {
            // 不支持此种使用方式
        }
    }
}
