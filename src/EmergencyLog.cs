/*
 * Writes text to a file in the working directory, opening it lazily on the first write. Every call
 * is compiled out unless ENABLE_EMERG_LOG is defined, so without that symbol no file is created.
 */
using System.Diagnostics;
using System.IO;

public static class EmergencyLog
{
    const string FILENAME = "emergency.log";

    static TextWriter writer;

    static void Open()
    {
        if (writer == null) {
            // FileMode.Create truncates any earlier log, and FileShare.Read lets other processes
            // read the file while it is open.
            var safeFile = File.Open(FILENAME, FileMode.Create, FileAccess.Write, FileShare.Read);
            // AutoFlush passes each write through to the file immediately, without buffering text
            // in the writer.
            writer = new StreamWriter(safeFile) { AutoFlush = true };
        }
    }

    [Conditional("ENABLE_EMERG_LOG")]
    public static void Write(string text)
    {
        Open();
        writer.Write(text);
    }
    [Conditional("ENABLE_EMERG_LOG")]
    public static void Write(string format, params object[] args)
    {
        Open();
        writer.Write(format, args);
    }

    [Conditional("ENABLE_EMERG_LOG")]
    public static void WriteLine(string text)
    {
        Open();
        writer.WriteLine(text);
    }
    [Conditional("ENABLE_EMERG_LOG")]
    public static void WriteLine(string format, params object[] args)
    {
        Open();
        writer.WriteLine(format, args);
    }
}
