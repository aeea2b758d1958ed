// Stand-in for Unity's Debug: the log goes to the console; errors are kept for StandInEngine.Errors.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        static readonly object s_Lock = new object();
        internal static readonly List<string> s_Errors = new List<string>();

        public static bool isDebugBuild { get { return true; } }

        static void Write(string prefix, object message, bool error)
        {
            string line = prefix + message;
            lock (s_Lock)
            {
                if (error) s_Errors.Add(line);
                Console.WriteLine(line);
            }
        }

        public static void Log(object message) { Write("", message, false); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message, false); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message, true); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception, true); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Write("Assert: ", "Assertion failed", true); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert: ", message, true); }
        /// <summary>
        /// Does nothing here. In Unity it pauses the editor.
        /// </summary>
        public static void Break() { }
        /// <summary>
        /// The DrawLine and DrawRay methods draw nothing here. Unity draws them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
