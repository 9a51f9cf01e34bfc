// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of scripts, with coroutines and Invoke.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Awake has run.</summary>
        internal bool Awoken;

        /// <summary>Start has run (or is running).</summary>
        internal bool Started;

        /// <summary>OnEnable has run and OnDisable not since.</summary>
        internal bool Live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Messages.Find(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            return CoroutineRunner.Start(this, method.Invoke(this, null) as IEnumerator);
        }

        public void StopCoroutine(Coroutine routine)
        {
            CoroutineRunner.Stop(this, c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineRunner.Stop(this, c => c.Routine == routine);
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.Stop(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            Invoker.Add(this, methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invoker.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Invoker.Cancel(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Invoker.Cancel(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Invoker.IsInvoking(this, methodName);
        }
    }
}
