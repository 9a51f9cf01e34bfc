/*
 * Creates async operations with IDs built from the epoch time and a per-time sequence, and keeps
 * them in a capped pool. A coroutine sweeps the pool every 0.1 seconds: each sweep polls every
 * operation, which runs its tick, marks overdue ones as timed out, logs errors and drops finished
 * ones. Operations that get no ID or find the pool full are returned already done with an error.
 */
using System.Collections.Generic;
using System.Collections;

namespace Game.Core.Async
{
    /// <summary>
    /// 异步操作管理者
    /// </summary>
    public sealed class AsyncOpManager : Common.SingletonBase<AsyncOpManager>
    {
        private const float _REFRESH_IVAL = 0.1f; // 刷新池子频率

        private const ulong _UNMANAGED_ID = 0uL; // 非管理ID
        private const int _ID_SHIFT_BITS = 12; // ID移位数
        /// <summary>
        /// 4095, the largest sequence value that fits in the low 12 bits.
        /// </summary>
        private const int _ID_SHIFT_MASK = (1 << _ID_SHIFT_BITS) - 1; // ID掩码
        private const int _POOL_MAX_COUNT = 1024; // 管理池最大数量

        private Dictionary<ulong, AsyncOpBase> _managedPool;

        private uint _lastEpochTime;
        private uint _lastEpochTimeSeq;

        /// <summary>
        /// 创建异步操作对象，并添加到管理池中
        /// </summary>
        /// <param name="timeout">超时秒数, 小于等于0时表示不会超时</param>
        /// <typeparam name="T">异步操作类型</typeparam>
        /// <returns>异步操作对象</returns>
        public T CreateManagedAsyncOp<T>(float timeout = 7f) where T : AsyncOpBase
        {
            ulong id = GenerateUniqueId();
            // T needs a public constructor taking (ulong, float). The timeout is passed on as is,
            // so 0 or less means no deadline.
            T asyncOp = System.Activator.CreateInstance(typeof(T), id, timeout) as T;
            // Such an operation is returned to the caller but is never polled or timed out by the
            // pool.
            if (id == _UNMANAGED_ID)
            {
                // 无法生成唯一ID, 异步操作将不会被托管
                asyncOp.Done(new AsyncOpException(AsyncOpException.ID_FAILURE));
            }
            else if (_managedPool.Count >= _POOL_MAX_COUNT)
            {
                // 超出管理池大小限制, 异步操作将不会被托管
                asyncOp.Done(new AsyncOpException(AsyncOpException.POOL_FULL));
            }
            else
            {
                // 置入池子托管
                _managedPool[id] = asyncOp;
            }
            return asyncOp;
        }

        /// <summary>
        /// 是否含有ID对应的异步操作
        /// </summary>
        /// <param name="id">异步操作ID</param>
        /// <returns>是否含有ID对应的异步操作对象</returns>
        public bool HasManagedAsyncOp(ulong id)
        {
            return _managedPool.ContainsKey(id);
        }

        /// <summary>
        /// 获取ID对应的异步操作
        /// </summary>
        /// <param name="id">异步操作ID</param>
        /// <typeparam name="T">异步操作类型</typeparam>
        /// <returns>ID对应的异步操作</returns>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">指定异步操作不存在</exception>
        public T GetManagedAsyncOp<T>(ulong id) where T : AsyncOpBase
        {
            // Throws KeyNotFoundException for an unknown ID, and returns null when the stored
            // operation is not a T.
            return _managedPool[id] as T;
        }

        /// <summary>
        /// 尝试获取ID对应的异步操作
        /// </summary>
        /// <param name="id">异步操作ID</param>
        /// <typeparam name="T">异步操作类型</typeparam>
        /// <returns>ID对应的异步操作, 未找到时为空</returns>
        public T TryGetManagedAsyncOp<T>(ulong id) where T : AsyncOpBase
        {
            AsyncOpBase asyncOp;
            _managedPool.TryGetValue(id, out asyncOp);
            return asyncOp as T;
        }

        /// <summary>
        /// The epoch value fills the high bits and a sequence fills the low 12 bits. The first ID
        /// at epoch 1000 is 1000 &lt;&lt; 12 = 4096000, and the next in the same epoch is 4096001.
        /// Once the sequence has reached 4095 within one epoch value, 0 is returned and the saved
        /// state is left as is.
        /// </summary>
        private ulong GenerateUniqueId()
        {
            uint epochTime = (uint)EpochTime.Current;
            uint epochTimeSeq = _lastEpochTimeSeq;

            if (epochTime == _lastEpochTime)
            {
                if (epochTimeSeq >= _ID_SHIFT_MASK)
                {
                    // 序列值超过位移掩码值, 不实际生成唯一ID, 否则会导致ID冲突
                    return _UNMANAGED_ID;
                }
                epochTimeSeq++;
            }
            else
            {
                epochTimeSeq = 0;
            }

            _lastEpochTime = epochTime;
            _lastEpochTimeSeq = epochTimeSeq;

            // Widening to ulong before shifting keeps the epoch value's top bits.
            ulong value = ((ulong)epochTime) << _ID_SHIFT_BITS;
            value |= (epochTimeSeq & _ID_SHIFT_MASK);

            return value;
        }

        private IEnumerator RefreshManagedPool()
        {
            while (true)
            {
                List<AsyncOpBase> opsToRemove = new List<AsyncOpBase>();

                // Reading IsDone calls MoveNext, so this loop is what ticks managed operations.
                foreach (AsyncOpBase op in _managedPool.Values)
                {
                    if (op.IsDone)
                    {
                        opsToRemove.Add(op);
                    }
                    else if (op.HasDeadline && (UnityEngine.Time.realtimeSinceStartup > op.Deadline))
                    {
                        op.Done(new AsyncOpException(AsyncOpException.TIMEOUT));
                        opsToRemove.Add(op);
                    }

                    if (op.Error != null)
                    {
                        TitanUtil.Log.Error("An error detected in async operation ({0}): {1}", op.Error.ToString(), op);
                    }
                }

                // Removal waits until the enumeration ends, since changing the dictionary inside
                // foreach would throw.
                for (int i = 0; i < opsToRemove.Count; ++i)
                {
                    _managedPool.Remove(opsToRemove[i].Id);
                }

                yield return new UnityEngine.WaitForSeconds(_REFRESH_IVAL);
            }
        }

        private void Awake()
        {
            _managedPool = new Dictionary<ulong, AsyncOpBase>();

            _lastEpochTime = 0u;
            _lastEpochTimeSeq = 0u;

            StartCoroutine(RefreshManagedPool());
        }
    }
}
