using System.IO;
using UnityEngine;

/// <summary>
/// A log backend over the log that Unity keeps: the player's log file, which holds every message
/// of the run, also those logged before this backend was set.
/// </summary>
public class UnityLog
{
    public string GetLogString()
    {
        string path = Application.consoleLogPath;
        if (!File.Exists(path))
        {
            return string.Empty;
        }
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (var reader = new StreamReader(stream))
        {
            return reader.ReadToEnd();
        }
    }
}
