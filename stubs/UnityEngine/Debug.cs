// Stand-in for Unity's Debug: logging to the console (info to stdout, warnings and errors to stderr).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool developerConsoleVisible { get; set; }
        /// <summary>
        /// Always true here; in Unity it is false in non-development player builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        internal static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (message is Exception) text = message.GetType().Name + ": " + ((Exception)message).Message;
            switch (type)
            {
                case LogType.Log:
                    Console.WriteLine(text);
                    break;
                case LogType.Warning:
                    Console.Error.WriteLine("Warning: " + text);
                    break;
                default:
                    Console.Error.WriteLine((type == LogType.Exception ? "Exception: " : "Error: ") + text);
                    if (message is Exception) Console.Error.WriteLine(message.ToString());
                    break;
            }
        }
    }
}
