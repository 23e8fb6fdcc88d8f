// Stand-in of the Unity engine: Debug (real: Log, LogWarning, LogError and LogException write to standard output
// while Debug.logger.logEnabled is true; the drawing calls and Break do nothing, as in a player build).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private sealed class StandInLogger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        private static readonly StandInLogger s_Logger = new StandInLogger();

        public static ILogger logger
        {
            get { return s_Logger; }
        }

        // A player build, not a development build.
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(null, message);
        }

        /// <summary>
        /// The context is ignored here; in Unity it links the message to that object in the
        /// console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(null, message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
        {
        }

        public static void Break()
        {
        }

        internal static void ResetLogger()
        {
            s_Logger.logEnabled = true;
        }

        private static void Write(string prefix, object message)
        {
            if (!s_Logger.logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            // The log type survives only as a text prefix here, while Unity records it as the
            // entry's LogType in its own log.
            Console.Out.WriteLine(prefix == null ? text : prefix + text);
        }
    }
}
