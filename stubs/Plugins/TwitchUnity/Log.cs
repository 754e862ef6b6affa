// Stand-in for the TwitchUnity plugin: where the plugin writes its log.
namespace TwitchUnity {
    public static class Log {
        /// <summary>
        /// Receives the plugin's log lines; none are written while it is null.
        /// </summary>
        public static UnityLog Backend { get; set; }

        internal static void Write(string message) {
            if (Backend != null) {
                Backend.Write(message);
            }
        }
    }
}
