// Stand-in for the Unity engine (UnityEngine): EngineHost, the player loop and scene registry that a host program or test steps by hand (no Unity counterpart).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<GameObject> _kept = new HashSet<GameObject>();
        private static readonly List<Object> _destroys = new List<Object>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> _pendingLoads =
            new List<KeyValuePair<string, AsyncOperation>>();
        private static string _dataPath;

        /// <summary>Raised by a level load after the old level's objects are gone: the host builds the level's root objects.</summary>
        public static event Action<string> LevelLoading;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Real milliseconds RunUntil sleeps each frame, so that background threads can work.</summary>
        public static int FrameSleepMilliseconds = 10;

        /// <summary>The folder for PlayerPrefs, Resources and the device id: UNITY_DATA_PATH, else ./unity-data; created on use.</summary>
        public static string DataPath
        {
            get
            {
                string path = _dataPath ?? Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "unity-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
            set { _dataPath = value; }
        }

        internal static bool InEndOfFrame { get; private set; }

        /// <summary>Runs one frame: time, level loads, Start, Update, Invoke, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step(float deltaTime)
        {
            Application.MarkMainThread();
            Time.Advance(deltaTime);
            RunPendingLoads();
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour.Awoken && !behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                {
                    behaviour.Started = true;
                    if (Messages.Send(behaviour, "Start") is System.Collections.IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            // Only Update and LateUpdate are sent each frame here, while Unity's player loop also
            // sends FixedUpdate and rendering messages such as OnGUI, which never reach scripts in
            // this stub.
            SendToLive("Update");
            Invoker.Run();
            CoroutineRunner.Run(false);
            SendToLive("LateUpdate");
            InEndOfFrame = true;
            CoroutineRunner.Run(true);
            InEndOfFrame = false;
            // Destroys run here after the end-of-frame coroutines have resumed, while Unity
            // finishes pending destroys before rendering, which is before WaitForEndOfFrame
            // resumes.
            RunDestroys();
        }

        /// <summary>Steps frames until done() or until timeoutSeconds of simulated time have passed.</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds, float deltaTime = 1f / 30f)
        {
            float elapsed = 0f;
            while (!done())
            {
                if (elapsed >= timeoutSeconds)
                {
                    return false;
                }
                Step(deltaTime);
                elapsed += deltaTime;
                Thread.Sleep(FrameSleepMilliseconds);
            }
            return true;
        }

        /// <summary>Destroys every object, forgets DontDestroyOnLoad, resets time, the level name, the log callbacks and the quit flag;
        /// PlayerPrefs are read from their file again.</summary>
        public static void Reset()
        {
            // An OnDestroy may make a new object (a singleton it touches): those go in the next pass.
            for (int pass = 0; pass < 10 && _objects.Count > 0; pass++)
            {
                foreach (GameObject go in _objects.ToArray())
                {
                    if (!go.IsDestroyed && go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            _objects.Clear();
            _behaviours.Clear();
            _kept.Clear();
            _destroys.Clear();
            _pendingLoads.Clear();
            CoroutineRunner.Clear();
            Invoker.Clear();
            Time.Reset();
            Application.ResetState();
            PlayerPrefs.Forget();
            QuitRequested = false;
        }

        /// <summary>Sends OnApplicationPause(paused) to every live script, as the engine does when the app goes to the background.</summary>
        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit to every script and writes PlayerPrefs to disk, as the engine does before it closes.</summary>
        public static void SendApplicationQuit()
        {
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (!behaviour.IsDestroyed && behaviour.Awoken)
                {
                    Messages.Send(behaviour, message, args);
                }
            }
        }

        private static void SendToLive(string message)
        {
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (behaviour.Started && !behaviour.IsDestroyed && behaviour.isActiveAndEnabled)
                {
                    Messages.Send(behaviour, message);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return _objects.ToArray();
        }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component component in go.Components.ToArray())
                {
                    if (type.IsInstanceOfType(component))
                    {
                        yield return component;
                    }
                }
            }
        }

        internal static void KeepOnLoad(GameObject root)
        {
            _kept.Add(root);
        }

        internal static void OnComponentAdded(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                return;
            }
            _behaviours.Add(behaviour);
            if (component.gameObject.activeInHierarchy)
            {
                Wake(behaviour);
            }
        }

        /// <summary>Awake once, then OnEnable if enabled.</summary>
        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.Awoken)
            {
                behaviour.Awoken = true;
                Messages.Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.Live && !behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.Live = true;
                Messages.Send(behaviour, "OnEnable");
            }
        }

        private static void Sleep(MonoBehaviour behaviour)
        {
            if (behaviour.Live)
            {
                behaviour.Live = false;
                Messages.Send(behaviour, "OnDisable");
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour script = behaviour as MonoBehaviour;
            if (script == null || !script.Awoken || script.IsDestroyed)
            {
                return;
            }
            if (script.enabled)
            {
                Wake(script);
            }
            else
            {
                Sleep(script);
            }
        }

        /// <summary>The object and its descendants whose own active flags are set: those whose state follows it.</summary>
        private static List<GameObject> ActiveSubtree(GameObject go, List<GameObject> nodes)
        {
            nodes.Add(go);
            foreach (Transform child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActiveSubtree(child.gameObject, nodes);
                }
            }
            return nodes;
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (GameObject node in ActiveSubtree(go, new List<GameObject>()))
            {
                foreach (Component component in node.Components.ToArray())
                {
                    if (!(component is MonoBehaviour behaviour) || behaviour.IsDestroyed)
                    {
                        continue;
                    }
                    if (active)
                    {
                        if (node.activeInHierarchy)
                        {
                            Wake(behaviour);
                        }
                    }
                    else
                    {
                        Sleep(behaviour);
                        behaviour.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object target)
        {
            _destroys.Add(target);
        }

        private static void RunDestroys()
        {
            Object[] pending = _destroys.ToArray();
            _destroys.Clear();
            foreach (Object target in pending)
            {
                if (!target.IsDestroyed)
                {
                    DestroyNow(target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (target is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + target.name + "'. Destroy the GameObject instead.");
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    Sleep(behaviour);
                    if (behaviour.Awoken)
                    {
                        Messages.Send(behaviour, "OnDestroy");
                    }
                    Forget(behaviour);
                }
                component.gameObject.Components.Remove(component);
                component.OnEngineDestroy();
            }
            else
            {
                if (target is ScriptableObject)
                {
                    Messages.Send(target, "OnDisable");
                    Messages.Send(target, "OnDestroy");
                }
                target.OnEngineDestroy();
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                all.Add(t.gameObject);
            }
            if (go.activeInHierarchy)
            {
                OnActiveChanged(go, false);
            }
            foreach (GameObject node in all)
            {
                foreach (Component component in node.Components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && behaviour.Awoken && !behaviour.IsDestroyed)
                    {
                        Messages.Send(behaviour, "OnDestroy");
                    }
                }
            }
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                parent.Children.Remove(go.transform);
            }
            foreach (GameObject node in all)
            {
                foreach (Component component in node.Components)
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        Forget(behaviour);
                    }
                    component.OnEngineDestroy();
                }
                node.OnEngineDestroy();
                _objects.Remove(node);
                _kept.Remove(node);
            }
        }

        private static void Forget(MonoBehaviour behaviour)
        {
            behaviour.StopAllCoroutines();
            behaviour.CancelInvoke();
            _behaviours.Remove(behaviour);
        }

        /// <summary>Destroys the roots not kept on load, names the level and lets the host build it.</summary>
        internal static void LoadLevel(string name)
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go.IsDestroyed && go.transform.parent == null && !_kept.Contains(go))
                {
                    DestroyNow(go);
                }
            }
            Application.SetLoadedLevel(name);
            // No OnLevelWasLoaded message is sent to scripts after the load here, unlike Unity,
            // which sends it to the objects of the new level.
            LevelLoading?.Invoke(name);
        }

        internal static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation operation = new AsyncOperation();
            _pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
            return operation;
        }

        private static void RunPendingLoads()
        {
            foreach (KeyValuePair<string, AsyncOperation> load in _pendingLoads.ToArray())
            {
                _pendingLoads.Remove(load);
                LoadLevel(load.Key);
                // The whole level load runs inside the next Step, and the operation completes in
                // that same frame, unlike Unity, where an async load spreads over several frames
                // while its progress rises.
                load.Value.Complete();
            }
        }
    }
}
