// Part of the engine stand-in (replaces Unity): Application, with a persistent data folder that the host sets.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLogMessage(string message, LogType type)
        {
            logMessageReceived?.Invoke(message, type == LogType.Exception ? Environment.StackTrace : string.Empty, type);
        }

        private static string persistentDataPathValue;

        public static string persistentDataPath
        {
            get
            {
                if (persistentDataPathValue == null)
                {
                    persistentDataPathValue = Path.Combine(Path.GetTempPath(), "unity-stand-in-data");
                }
                Directory.CreateDirectory(persistentDataPathValue);
                return persistentDataPathValue;
            }
            internal set { persistentDataPathValue = value; }
        }

        public static bool isPlaying { get { return true; } }

        public static bool runInBackground { get; set; }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>No browser here: the address is printed.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[OpenURL] " + url);
        }
    }
}
