// Stand-in for the TwitchUnity plugin: the Twitch web API, in process and with no network.
using System.Collections;

namespace TwitchUnity {
    /// <summary>
    /// Twitch's servers are not reached: signing in with any non-empty token succeeds and signs in
    /// as Account.
    /// </summary>
    public class API {
        public class User {
            public class Data {
                public string id;
                public string login;
                public string display_name;
                public string profile_image_url;
            }

            public bool error;
            public Data[] data = new Data[0];
        }

        /// <summary>
        /// The account that a token signs in as; a host or a test may replace it before signing in.
        /// </summary>
        public static User.Data Account = new User.Data {
            id = "1",
            login = "streamer",
            display_name = "Streamer",
            profile_image_url = string.Empty
        };

        public bool IsInitialized { get; private set; }
        public string OAuthToken { get; private set; }
        public string UserID { get; private set; }
        public string Username { get; private set; }

        public IEnumerator Init(string clientID, string oauthToken) {
            IsInitialized = !string.IsNullOrEmpty(oauthToken);
            OAuthToken = IsInitialized ? oauthToken : null;
            UserID = IsInitialized ? Account.id : null;
            Username = IsInitialized ? Account.login : null;
            yield break;
        }

        /// <summary>
        /// Fills user with the account of that id; an unknown id, or no sign-in, sets its error.
        /// </summary>
        public IEnumerator GetUserFromID(string id, User user) {
            bool found = IsInitialized && id == Account.id;
            user.error = !found;
            user.data = found ? new[] { Account } : new User.Data[0];
            yield break;
        }

        public IEnumerator RevokeAccessToken() {
            IsInitialized = false;
            OAuthToken = null;
            UserID = null;
            Username = null;
            yield break;
        }
    }
}
