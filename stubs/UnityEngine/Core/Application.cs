// The engine stand-in: Application (paths under PERSISTENT_DATA_PATH, platform, OpenURL recorded, Quit) and Debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Thai = 36, Turkish = 37, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        // Where saves and PlayerPrefs live: the folder named by PERSISTENT_DATA_PATH, else PersistentData under
        // the working directory.
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Fixed here, while Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        // URLs the game asked to open (a store page, a mail, a web page): kept so a test can see them.
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Opens nothing and only records and logs the URL, whereas Unity hands it to the system.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Only logs, whereas a Unity player exits.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }

        internal static void RaiseLog(string message, string stack, LogType type) { logMessageReceived?.Invoke(message, stack, type); }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, while Unity gives true only for development builds and the editor.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        // GAME_QUIET_LOG=1 keeps the console quiet (errors and exceptions still print).
        static readonly bool LogToConsole = Environment.GetEnvironmentVariable("GAME_QUIET_LOG") != "1";

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (LogToConsole || type == LogType.Error || type == LogType.Exception)
            {
                string prefix = type == LogType.Log ? "" : type + ": ";
                Console.Out.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        /// <summary>
        /// The context is ignored.
        /// </summary>
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        /// <summary>
        /// Draws nothing, unlike Unity, which draws in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
