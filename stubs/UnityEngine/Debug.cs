// Stand-in for the Unity engine (UnityEngine): Debug (logging to stdout and to the registered log callbacks) and LogType.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        private static readonly object _lock = new object();

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            // The context argument is ignored here, unlike Unity, which uses it to link the
            // message to that object in the Console.
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (stackTrace == null)
            {
                // Plain logs get an empty stack trace here, while Unity by default passes a stack
                // trace for them as well.
                stackTrace = type == LogType.Log ? string.Empty : Environment.StackTrace;
            }
            string prefix;
            switch (type)
            {
                case LogType.Warning: prefix = "[W] "; break;
                case LogType.Error: prefix = "[E] "; break;
                case LogType.Exception: prefix = "[X] "; break;
                case LogType.Assert: prefix = "[A] "; break;
                default: prefix = "[I] "; break;
            }
            lock (_lock)
            {
                Console.WriteLine(prefix + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : string.Empty));
            }
            Application.DispatchLog(text, stackTrace, type);
        }
    }
}
