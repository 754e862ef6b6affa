// Part of the engine stand-in (replaces Unity): Debug, which writes the game's log to standard error and to Player.log.
using System;
using System.IO;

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
        private static void Write(LogType type, string message)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                EngineHost.ErrorCount++;
            }
            // Exceptions are as severe as errors, though the engine numbers them last.
            LogType severity = type == LogType.Exception ? LogType.Error : type;
            if (EngineHost.LogLevel >= severity)
            {
                Console.Error.WriteLine("[" + type + "] " + message);
            }
            WriteLogFile("[" + type + "] " + message);
        }

        private static string logPath;
        private static StreamWriter logFile;

        // Every message, as the player keeps them in its log file (Application.consoleLogPath, in
        // the data folder), begun anew in each data folder that the run takes.
        private static void WriteLogFile(string line)
        {
            string path = Application.consoleLogPath;
            if (path != logPath)
            {
                logFile?.Dispose();
                logPath = path;
                logFile = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            }
            logFile.WriteLine(line);
        }

        public static void Log(object message) { Write(LogType.Log, Convert.ToString(message)); }
        /// <summary>
        /// The context argument is ignored in this stub, here and in the other overloads that take
        /// one; Unity keeps it with the log entry so the editor's Console can select that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Convert.ToString(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
        public static void LogError(object message) { Write(LogType.Error, Convert.ToString(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        /// <summary>
        /// All three DrawRay overloads are empty in this stub. Unity draws the ray as a line in the
        /// editor's Scene view, and in a player build it draws nothing either.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
