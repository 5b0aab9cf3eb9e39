// Stand-in for the Unity engine: UnityEngine.Debug (one line a message on the console).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object _lock = new object();

        /// <summary>
        /// The context argument is ignored here; Unity uses it only to highlight the object in the
        /// Editor.
        /// </summary>
        static void Write(string prefix, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (_lock) Console.Out.WriteLine(prefix + text);
        }

        public static void Log(object message) { Write("", message, null); }
        public static void Log(object message, Object context) { Write("", message, context); }
        public static void LogWarning(object message) { Write("[warn] ", message, null); }
        public static void LogWarning(object message, Object context) { Write("[warn] ", message, context); }
        public static void LogError(object message) { Write("[error] ", message, null); }
        public static void LogError(object message, Object context) { Write("[error] ", message, context); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { Write("[error] ", OneLine(exception), context); }

        // "Type: message (at the frame that threw)" on one line.
        static string OneLine(Exception e)
        {
            if (e == null) return "Null";
            string text = e.GetType().FullName + ": " + e.Message;
            string trace = e.StackTrace;
            if (!string.IsNullOrEmpty(trace))
            {
                string first = trace.Split('\n')[0].Trim();
                if (first.StartsWith("at ")) first = first.Substring(3);
                text += " (at " + first + ")";
            }
            return text.Replace("\r", " ").Replace("\n", " ");
        }
    }
}
