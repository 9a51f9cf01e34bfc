using System.Collections;
using System.Collections.Generic;

namespace Game.Core.Common
{
    /// <summary>
    /// 聚合Coroutine，保证执行时不会被Yield
    /// 按优先级来执行
    /// </summary>
    public sealed class CoroutineAggregator
    {
        #region Interface Method

        public bool IsExecuting { get; private set; }
        public bool IsExecuted { get; private set; }

        /// <summary>
        /// 执行进度，范围[0f, 1f]，只有IsExecuting为true时才会有效
        /// </summary>
        public float Progress { get { return this.NumCoroutineToExecute <= 0 ? (1f) : ((float)this.NumCoroutineExecuted / (float)this.NumCoroutineToExecute); } }

        public int NumCoroutineToExecute { get; private set; }
        public int NumCoroutineExecuted { get; private set; }

        public CoroutineAggregator()
        {
            this._priorityCoroutines = new SortedDictionary<int, List<IEnumerator>>(new CoroutinePriorityComparer());
            this.NumCoroutineToExecute = 0;
            this.NumCoroutineExecuted = 0;
        }

        /// <summary>
        /// Lower numbers run first, so group 0 (the default) runs before group 1.
        /// </summary>
        /// <param name="coroutine"></param>
        public void AddCoroutine(IEnumerator coroutine, int priority = 0)
        {
            // 正在执行的没办法加入了
            if (this.IsExecuting || this.IsExecuted)
                return;

            if (!this._priorityCoroutines.ContainsKey(priority))
            {
                this._priorityCoroutines[priority] = new List<IEnumerator>();
            }

            this._priorityCoroutines[priority].Add(coroutine);
            this.NumCoroutineToExecute++;
        }

        /// <summary>
        /// Groups run from the lowest number up. Every coroutine in a group is stepped once per
        /// frame, and the next group only starts when the whole group has finished.
        /// </summary>
        public IEnumerator ExecuteAll()
        {
            // 正在执行的没办法再执行了
            if (this.IsExecuting || this.IsExecuted)
                yield break;

            this.IsExecuting = true;

            foreach (var coroutines in _priorityCoroutines.Values)
            {
                while (true)
                {
                    bool needToWait = false;
                    for (int i = 0; i < coroutines.Count; i++)
                    {
                        // Finished coroutines are set to null so they are counted once and skipped
                        // afterwards.
                        if (coroutines[i] == null)
                            continue;

                        if (coroutines[i].MoveNext() == false)
                        {
                            coroutines[i] = null;
                            this.NumCoroutineExecuted++;
                        }
                        else
                        {
                            needToWait = true;
                        }
                    }
                    if (needToWait)
                    {
                        // 只有存在可以Yield的才必须再MoveNext一次
                        yield return null;
                    }
                    else
                    {
                        // 只有全部执行完了才会退出
                        break;
                    }
                }
            }

            this.IsExecuting = false;
            this.IsExecuted = true;
        }

        #endregion

        #region Private

        private SortedDictionary<int, List<IEnumerator>> _priorityCoroutines;

        /// <summary>
        /// Ascending order, so the sorted dictionary lists -2, 0, 5.
        /// </summary>
        private class CoroutinePriorityComparer : IComparer<int>
        {
            public int Compare(int x, int y)
            {
                return x.CompareTo(y);
            }
        }

        #endregion
    }
}
