// Stand-in for the Unity engine (UnityEngine): AsyncOperation, a background operation a coroutine can wait for.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool _isDone;
        private float _progress;

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            get { return _isDone ? 1f : _progress; }
        }

        internal void Complete()
        {
            _progress = 1f;
            _isDone = true;
        }
    }
}
