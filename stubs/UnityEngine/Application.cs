// Stand-in for the Unity engine (UnityEngine): Application (level loading, data path, log callbacks, quit) and UserAuthorization.
using System.Threading;

namespace UnityEngine
{
    public enum UserAuthorization
    {
        WebCam
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static readonly object _logLock = new object();
        private static LogCallback _mainThreadLog;
        private static LogCallback _threadedLog;
        private static string _loadedLevelName = string.Empty;
        private static int _mainThreadId;

        public static string loadedLevelName
        {
            get { return _loadedLevelName; }
        }

        /// <summary>
        /// Fixed false here. Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string dataPath
        {
            get { return EngineHost.DataPath; }
        }

        public static void LoadLevel(string name)
        {
            EngineHost.LoadLevel(name);
        }

        /// <summary>The level loads at the start of the next frame; the operation is done then.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            return EngineHost.LoadLevelAsync(name);
        }

        /// <summary>
        /// Only logs the URL here. Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        /// <summary>No authorization is ever granted here; the operation is done at once.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return false;
        }

        /// <summary>Receives the messages logged on the main thread.</summary>
        public static void RegisterLogCallback(LogCallback handler)
        {
            lock (_logLock)
            {
                _mainThreadLog = handler;
            }
        }

        /// <summary>Receives the messages logged on any thread, on that thread.</summary>
        public static void RegisterLogCallbackThreaded(LogCallback handler)
        {
            lock (_logLock)
            {
                _threadedLog = handler;
            }
        }

        internal static void MarkMainThread()
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        internal static void DispatchLog(string message, string stackTrace, LogType type)
        {
            LogCallback mainThreadLog;
            LogCallback threadedLog;
            lock (_logLock)
            {
                mainThreadLog = _mainThreadLog;
                threadedLog = _threadedLog;
            }
            threadedLog?.Invoke(message, stackTrace, type);
            if (mainThreadLog != null && (_mainThreadId == 0 || _mainThreadId == Thread.CurrentThread.ManagedThreadId))
            {
                mainThreadLog(message, stackTrace, type);
            }
        }

        internal static void SetLoadedLevel(string name)
        {
            _loadedLevelName = name;
        }

        internal static void ResetState()
        {
            _loadedLevelName = string.Empty;
            lock (_logLock)
            {
                _mainThreadLog = null;
                _threadedLog = null;
            }
        }
    }
}
