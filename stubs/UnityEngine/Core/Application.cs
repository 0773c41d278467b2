// Stand-in for Unity's UnityEngine.Application: the save folder, quitting, the frame-rate setting and the log event.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static int s_TargetFrameRate = -1;

        public static event LogCallback logMessageReceived;

        public static bool isPlaying
        {
            get { return true; }
        }

        // The folder named by GAME_DATA_DIR, else "userdata" in the working folder; made on first use.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        public static void Quit()
        {
            Engine.RequestQuit();
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null)
            {
                return;
            }
            foreach (LogCallback handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    // A failing log handler must not log again through itself.
                    Console.WriteLine("Exception in a log handler: " + e);
                }
            }
        }

        internal static void Reset()
        {
            s_TargetFrameRate = -1;
            logMessageReceived = null;
        }
    }
}
