// Stand-in for Unity's Debug: messages go to standard output (errors and exceptions to standard
// error) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Messages go to the console when Print is set and to Application.RaiseLog in every case;
    /// Print has no counterpart in Unity's Debug.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>When false nothing is printed (the tests read the log through the event).</summary>
        public static bool Print { get; set; } = true;

        static void Write(LogType type, string message, string stack)
        {
            if (Print)
            {
                string line = type == LogType.Log ? message : "[" + type + "] " + message;
                if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(line);
                else Console.Error.WriteLine(stack == null ? line : line + "\n" + stack);
            }
            Application.RaiseLog(message, stack ?? "", type);
        }
        static string Str(object o) { return o == null ? "Null" : o.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Str(message), null); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), null); }
        /// <summary>
        /// The DrawLine overloads draw nothing here.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        /// <summary>
        /// Always true here, whereas Unity gives false in a player build that is not a development
        /// build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }
}
