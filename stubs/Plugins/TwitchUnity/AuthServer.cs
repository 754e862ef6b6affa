// Stand-in for the TwitchUnity plugin: the local listener that receives the sign-in token, in process and with no network.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TwitchUnity {
    /// <summary>
    /// While started, it waits for the browser's answer, which here a host or a test gives with
    /// PostToken or PostError.
    /// </summary>
    public class AuthServer {
        public enum AuthenticationError {
            HTTPNotSupported,
            FailedToStartListener,
            FailedToOpenWebPage,
            Failed,
            ObjectDisposed
        }

        private static readonly List<AuthServer> listening = new List<AuthServer>();

        private readonly string clientID;

        public event Action<AuthenticationError> OnAuthenticationFailed;

        public string OAuthToken { get; private set; }
        public bool HasToken { get { return !string.IsNullOrEmpty(OAuthToken); } }

        public AuthServer(string clientID) {
            this.clientID = clientID;
        }

        public void Start() {
            if (!listening.Contains(this)) {
                listening.Add(this);
            }
        }

        public void Stop() {
            listening.Remove(this);
        }

        public string GetAuthURL() {
            return "https://id.twitch.tv/oauth2/authorize?response_type=token&client_id=" + Uri.EscapeDataString(clientID ?? string.Empty)
                + "&redirect_uri=" + Uri.EscapeDataString("http://localhost/") + "&scope=" + Uri.EscapeDataString("chat:read chat:edit");
        }

        /// <summary>
        /// A coroutine that ends when a token has come or the server has stopped.
        /// </summary>
        public IEnumerator WaitForToken() {
            while (!HasToken && listening.Contains(this)) {
                yield return null;
            }
        }

        /// <summary>
        /// The sign-in page's answer: every started server receives the token.
        /// </summary>
        public static void PostToken(string oauthToken) {
            foreach (AuthServer server in listening.ToArray()) {
                server.OAuthToken = oauthToken;
            }
        }

        /// <summary>
        /// A failed sign-in: every started server stops and reports the error.
        /// </summary>
        public static void PostError(AuthenticationError error) {
            foreach (AuthServer server in listening.ToArray()) {
                server.Stop();
                if (server.OnAuthenticationFailed != null) {
                    server.OnAuthenticationFailed(error);
                }
            }
        }
    }
}
