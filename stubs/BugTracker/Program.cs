// Stand-in for the bug tracker that the game's bug report is sent to (BugReport.URL): started here, on this machine.
using System;
using System.IO;
using System.Threading;

namespace BugTracker
{
    /// <summary>
    /// Starts the tracker: BugTracker [folder] [port] keeps the reports in the folder ("bugreports" by
    /// default) and listens on 127.0.0.1 at the port (8089 by default) until Ctrl+C (or until it is killed).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : "bugreports";
            int port = args.Length > 1 ? int.Parse(args[1]) : 8089;
            using (Tracker tracker = new Tracker(folder, port))
            using (ManualResetEventSlim stopped = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                Console.WriteLine("Bug tracker on " + tracker.Address + ", keeping reports in " + Path.GetFullPath(folder) + " (Ctrl+C stops it)");
                stopped.Wait();
            }
            return 0;
        }
    }
}
