// Stand-in for Unity's engine (UnityEngine): Debug writes the game's log to the console,
// warnings and errors marked so they can be told apart.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Prints messages to standard output, prefixing warnings and errors; the context argument is
    /// ignored, unlike Unity, which links the log entry to that object.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(LogType type, string text)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : "[Error] ";
            lock (s_Lock) Console.Out.WriteLine(prefix + text);
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message)); }
        public static void Log(object message, Object context) { Write(LogType.Log, Text(message)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message)); }
        public static void LogError(object message) { Write(LogType.Error, Text(message)); }
        public static void LogError(object message, Object context) { Write(LogType.Error, Text(message)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, Text(exception)); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, Text(exception)); }
    }
}
