// Part of the engine stand-in (replaces Unity): SystemInfo and DeviceType, read from this machine; there is no graphics device.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        /// <summary>The processor's model name where the system tells it, else its architecture.</summary>
        public static string processorType
        {
            get
            {
                const string cpuInfo = "/proc/cpuinfo";
                if (File.Exists(cpuInfo))
                {
                    string line = File.ReadLines(cpuInfo).FirstOrDefault(l => l.StartsWith("model name"));
                    if (line != null && line.Contains(':'))
                    {
                        return line.Substring(line.IndexOf(':') + 1).Trim();
                    }
                }
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }

        public static int processorCount { get { return Environment.ProcessorCount; } }

        /// <summary>The memory in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

        // The engine's names for running without a graphics device.
        public static string graphicsDeviceName { get { return "Null Device"; } }

        public static int graphicsMemorySize { get { return 0; } }

        public static bool supportsInstancing { get { return false; } }
    }
}
