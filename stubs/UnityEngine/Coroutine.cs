// Stand-in for the Unity engine (UnityEngine): coroutines (Coroutine, the yield instructions) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        internal object Waiting;
        internal int ResumeFrame;
        internal float ResumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }

        /// <summary>Whether the thing it waits for has come, in the normal or the end-of-frame pass.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (Time.frameCount < ResumeFrame)
            {
                return false;
            }
            if (Waiting is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            switch (Waiting)
            {
                case WaitForSeconds _:
                    return Time.time >= ResumeTime;
                case Coroutine other:
                    return other.Done;
                case WWW www:
                    return www.isDone;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Runs the routine (and the routines it nests) up to its next wait.</summary>
        internal void Advance()
        {
            while (!Done)
            {
                IEnumerator top = Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (Done)
                {
                    return;
                }
                if (!moved)
                {
                    Stack.Pop();
                    if (Stack.Count == 0)
                    {
                        Done = true;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    Stack.Push(nested);
                    continue;
                }
                Waiting = current;
                ResumeFrame = Time.frameCount + (current is WaitForEndOfFrame && !EngineHost.InEndOfFrame ? 0 : 1);
                if (current is WaitForSeconds wait)
                {
                    ResumeTime = Time.time + wait.Seconds;
                }
                return;
            }
        }
    }

    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine gives null here without an error, while Unity's StartCoroutine throws
            // a NullReferenceException for it.
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            _running.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine coroutine in _running)
            {
                if (coroutine.Owner == (object)owner && match(coroutine))
                {
                    coroutine.Done = true;
                }
            }
        }

        /// <summary>Resumes every coroutine whose wait is over.</summary>
        public static void Run(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (!coroutine.Done && coroutine.Ready(endOfFrame))
                {
                    coroutine.Advance();
                }
            }
            _running.RemoveAll(c => c.Done);
        }

        public static void Clear()
        {
            foreach (Coroutine coroutine in _running)
            {
                coroutine.Done = true;
            }
            _running.Clear();
        }
    }

    internal static class Invoker
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
            public bool Cancelled;
        }

        private static readonly List<Entry> _entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float delay, float rate)
        {
            _entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + delay, Rate = rate });
        }

        public static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry entry in _entries)
            {
                if (entry.Owner == (object)owner && (method == null || entry.Method == method))
                {
                    entry.Cancelled = true;
                }
            }
        }

        public static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return _entries.Exists(e => !e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method));
        }

        public static void Run()
        {
            foreach (Entry entry in _entries.ToArray())
            {
                if (entry.Cancelled || UnityEngine.Time.time < entry.Time)
                {
                    continue;
                }
                if (entry.Owner.IsDestroyed)
                {
                    entry.Cancelled = true;
                    continue;
                }
                if (entry.Rate > 0f)
                {
                    entry.Time += entry.Rate;
                }
                else
                {
                    entry.Cancelled = true;
                }
                if (Messages.Find(entry.Owner.GetType(), entry.Method, 0) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.Owner.GetType().Name + "." + entry.Method + " couldn't be called.");
                    continue;
                }
                Messages.Send(entry.Owner, entry.Method);
            }
            _entries.RemoveAll(e => e.Cancelled);
        }

        public static void Clear()
        {
            _entries.Clear();
        }
    }
}
