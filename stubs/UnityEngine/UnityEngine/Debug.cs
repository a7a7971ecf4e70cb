// Stand-in for Unity's Debug: messages go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert between Error and Warning, so the numeric values after Error
    /// differ here.
    /// </summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.Report(text, type == LogType.Exception ? ((Exception)message).StackTrace ?? "" : "", type);
        }
    }
}
