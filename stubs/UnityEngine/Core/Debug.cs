// Stand-in for Unity's UnityEngine.Debug and LogType: log lines go to the console and to Application.logMessageReceived; drawing is a no-op.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message, "");
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), "");
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, "");
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, "");
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        /// <summary>
        /// DrawLine and DrawRay draw nothing here; in Unity they show the line in the Scene view
        /// for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message != null ? message.ToString() : "Null";
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + text);
            if (type == LogType.Exception && stackTrace.Length > 0)
            {
                Console.WriteLine(stackTrace);
            }
            Application.RaiseLogMessage(text, stackTrace, type);
        }
    }
}
