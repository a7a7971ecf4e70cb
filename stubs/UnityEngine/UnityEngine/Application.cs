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
        private static string persistentData = Path.Combine(Path.GetTempPath(), "Lorvezo");

        /// <summary>Set by the host; the folder exists, as Unity's does.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(persistentData).FullName;
            set => persistentData = value;
        }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Set by the host to run as on a phone or a console.</summary>
        public static bool isMobilePlatform { get; set; }
        public static bool isConsolePlatform { get; set; }
        /// <summary>Stand-in only: true once Quit was called.</summary>
        public static bool hasQuit { get; internal set; }

        /// <summary>Sends OnApplicationQuit to the active scripts; the host ends the program.</summary>
        public static void Quit()
        {
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>()) EngineLoop.Send(behaviour, "OnApplicationQuit");
            hasQuit = true;
        }

        internal static void Report(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);
    }
}
