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

        /// <summary>The player's log file, Player.log in the data folder, where Debug keeps every message.</summary>
        public static string consoleLogPath
        {
            get { return Path.Combine(persistentDataPath, "Player.log"); }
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
