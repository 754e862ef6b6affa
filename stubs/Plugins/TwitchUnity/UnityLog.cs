// Stand-in for the TwitchUnity plugin: the log backend that writes to the engine's log.
namespace TwitchUnity {
    public class UnityLog {
        public void Write(string message) {
            UnityEngine.Debug.Log("[TwitchUnity] " + message);
        }
    }
}
