// Stand-in for Unity's UnityEngine.Debug: each call prints one line with its level.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        internal static void LogException(Exception exception) => Write("Exception", exception);

        /// <summary>
        /// One line: line breaks in the message become " / ".
        /// </summary>
        private static void Write(string level, object message)
        {
            string text = (message?.ToString() ?? "null").Replace("\r", "").Replace("\n", " / ");
            Console.WriteLine($"[{level}] {text}");
        }
    }
}
