// Stand-in for Unity's Application; isEditor and persistentDataPath are set by the host.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isPlaying => true;
        /// <summary>False unless the host sets it, as an editor action would run.</summary>
        public static bool isEditor { get; set; }
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "Lorvezo");
        public static int targetFrameRate { get; set; } = -1;

        internal static void Report(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);
    }
}
