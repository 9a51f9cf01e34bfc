/*
 * Wraps UnityEngine.Debug with string.Format formatting; Exception logs the formatted message as
 * an error and then the exception as a separate entry.
 */
using System;

namespace TitanUtil
{
    /// <summary>
    /// Format-string logging to the engine's log. A message without arguments is logged as it is.
    /// </summary>
    public static class Log
    {
        public static void Info(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public static void Warn(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        public static void Exception(Exception e, string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
            UnityEngine.Debug.LogException(e);
        }

        private static string Format(string format, object[] args)
        {
            // Without arguments string.Format is skipped, so a message holding braces is logged as
            // it is instead of throwing FormatException.
            if (args == null || args.Length == 0)
                return format;
            return string.Format(format, args);
        }
    }
}
