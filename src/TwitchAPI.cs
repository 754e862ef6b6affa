/*
 * Connects the game to Twitch. It restores or obtains an OAuth token, initializes the API and the
 * streamer profile, joins chat, and sends each chat message's first word to a registered
 * CommandHandler. Viewers are kept in known_viewers, keyed by username. Removals are only marked
 * at first; Update later applies them through RemoveMarkedViewers, which raises OnViewerRemoved,
 * and skips this pruning while TwitchVotes reports a vote. Outgoing chat passes a sliding-window
 * limiter of 50 messages per 31 seconds.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TwitchUnity;
using UnityEngine;
using UnityEngine.Networking;

public class TwitchAPI : MonoBehaviour
{
    private const string ClientID = "YOUR_TWITCH_CLIENT_ID";
    /// <summary>
    /// With chatCooldown this defines the window SendMessageToChat enforces: at most 50 timestamps
    /// younger than 31 seconds in chatTimestampQueue before new messages are dropped.
    /// </summary>
    private const int chatMessageLimit = 50;
    private readonly TimeSpan chatCooldown = new TimeSpan(0, 0, 31);
    /// <summary>
    /// Static, so the authorization state and OnAuthorizedChanged are shared by every instance and
    /// outlive a destroyed TwitchAPI.
    /// </summary>
    private static bool authorized = false;
    public Streamer streamer;
    /// <summary>
    /// Usernames waiting for removal, applied and cleared by RemoveMarkedViewers; marking lets
    /// loops over known_viewers request removals without changing the dictionary mid-iteration. A
    /// name may appear more than once.
    /// </summary>
    private List<string> marked_viewers = new List<string>();
    /// <summary>
    /// Null until InitAPI succeeds; readers either check for null or expect authorization to have
    /// completed.
    /// </summary>
    private Dictionary<string, Viewer> known_viewers;
    private Dictionary<string, CommandHandler> handlers;

    public int ViewerCount { get { return known_viewers != null ? known_viewers.Count : 0; } }
    private AuthServer authServer;
    private Coroutine auth_routine;
    private TwitchVotes twitchVotes;

    //Limit chat messages
    private Queue<DateTime> chatTimestampQueue = new Queue<DateTime>();
    private Chat Chat { get; set; }
    public API API { get; private set; }
    public const string TAG = "TwitchAPI";
    public bool ConnectToChatOnStart = false;
    private static TwitchAPI instance;
    /// <summary>
    /// Looked up through Tag by TAG on first use and then cached; Unity's bool check on a destroyed
    /// component also forces a new lookup, and OnDestroy clears the cache explicitly.
    /// </summary>
    public static TwitchAPI GetInstance()
    {
        if (!instance)
        {
            instance = Tag.GetComponent<TwitchAPI>(TAG);
        }
        return instance;
    }

    /// <summary>
    /// Registered under the lowercased first word of a message; Chat_OnMessage does not read the
    /// bool result.
    /// </summary>
    public delegate bool CommandHandler(Viewer viewer, Chat.Message message);

    // Use this for initialization
    void Awake()
    {
        // Runs in Awake so the handler dictionary exists before any AddHandler call made during
        // Start or any chat message.
        InitHandlers();
        twitchVotes = GetComponent<TwitchVotes>();
    }

    void Start()
    {
        OnConnectToTwitch();
    }

    void OnApplicationQuit()
    {
        // Clearing the token here means Start only calls InitAPI if Options.TwitchToken has been
        // set again by then.
        Options.TwitchToken = string.Empty;
    }

    /// <summary>
    /// Creates logging, a fresh API object and a placeholder Streamer, then reuses a stored token
    /// if there is one; with no token nothing connects until StartAuthorize.
    /// </summary>
    private void OnConnectToTwitch()
    {
        Log.Backend = new UnityLog();
        API = new API();

        streamer = new Streamer();
        if (Map.current)
        {
            Map.current.OnCityRaized += OnCityRaized;
        }

        string oauth = Options.TwitchToken;
        if (!string.IsNullOrEmpty(oauth))
        {
            StartCoroutine(InitAPI(oauth));
        }
    }

    /// <summary>
    /// Removing both handlers before adding them stops a repeated call on the same Chat from
    /// subscribing twice, since removing an absent delegate does nothing. Needs an initialized API
    /// for Username and OAuthToken.
    /// </summary>
    private void ConnectToChat()
    {
        if (Chat == null)
        {
            Chat = new Chat();
        }
        Chat.OnMessage -= Chat_OnMessage;
        Chat.OnLeave -= Chat_OnLeave;
        Chat.OnMessage += Chat_OnMessage;
        Chat.OnLeave += Chat_OnLeave;
        Chat.Connect(API.Username, API.OAuthToken);
    }

    void OnDestroy()
    {
        if (null != authServer)
        {
            authServer.Stop();
        }
        StopAllCoroutines();
        if (Chat != null && Chat.IsConnected)
        {
            Chat.Disconnect();
        }
        if (Map.current)
        {
            Map.current.OnCityRaized -= OnCityRaized;
        }
        // Clearing the cached instance makes GetInstance look the component up again.
        instance = null;
    }

    /// <summary>
    /// Used both by Start with a stored token and by Authorize with a new one. A failed API.Init
    /// clears the stored token so it is not reused. A failed user lookup stops before known_viewers
    /// is created and before Authorized is set.
    /// </summary>
    private IEnumerator InitAPI(string oauth_token)
    {
        yield return API.Init(ClientID, oauth_token);

        if (!API.IsInitialized)
        {
            Options.TwitchToken = string.Empty;
            yield break;
        }

        var user = new API.User();
        yield return API.GetUserFromID(API.UserID, user);
        if (user.error || user.data.Length == 0)
        {
            yield break;
        }

        API.User.Data user_data = user.data[0];
        streamer = new Streamer()
        {
            username = user_data.login,
            display_name = user_data.display_name,
            logo_url = user_data.profile_image_url
        };

        // Created anew on each successful initialization, which drops all previously known
        // viewers.
        known_viewers = new Dictionary<string, Viewer>();

        if (ConnectToChatOnStart)
        {
            ConnectToChat();
        }
        Authorized = true;
    }

    public void StartAuthorize()
    {
        auth_routine = StartCoroutine(Authorize());
    }

    public event Action<AuthServer.AuthenticationError> OnAuthenticationFailed;
    /// <summary>
    /// The AuthServer is started before its auth URL is opened in the browser, and the coroutine
    /// then waits on WaitForToken.
    /// </summary>
    private IEnumerator Authorize()
    {
        // A server from an earlier attempt is unsubscribed and stopped first, so only one server
        // and one failure subscription exist.
        if (authServer != null)
        {
            authServer.OnAuthenticationFailed -= OnAuthenticationFail;
            authServer.Stop();
            authServer = null;
        }

        authServer = new AuthServer(ClientID);
        authServer.OnAuthenticationFailed += OnAuthenticationFail;
        authServer.Start();
        Application.OpenURL(authServer.GetAuthURL());
        yield return authServer.WaitForToken();

        // The server is torn down before InitAPI runs, and the token is saved to Options only if
        // the API accepts it.
        if (authServer.HasToken)
        {
            string oauth_token = authServer.OAuthToken;
            authServer.OnAuthenticationFailed -= OnAuthenticationFail;
            authServer.Stop();
            authServer = null;
            yield return InitAPI(oauth_token);
            if (API.IsInitialized)
            {
                Options.TwitchToken = oauth_token;
                Authorized = true;
            }
            auth_routine = null;
            yield break;
        }
        authServer.OnAuthenticationFailed -= OnAuthenticationFail;
        authServer.Stop();
        authServer = null;

        auth_routine = null;
    }

    /// <summary>
    /// Does something only while IsAuthorizing. Stopping the coroutine skips Authorize's own
    /// cleanup, so the server is unsubscribed and stopped here instead.
    /// </summary>
    public void StopAuthorize()
    {
        if (IsAuthorizing)
        {
            StopCoroutine(auth_routine);
            auth_routine = null;
            Authorized = false;
            if (authServer != null)
            {
                authServer.OnAuthenticationFailed -= OnAuthenticationFail;
                authServer.Stop();
                authServer = null;
            }
        }
    }

    public void StartDisconnect()
    {
        StartCoroutine(Disconnect());
    }

    /// <summary>
    /// Chat is closed before the token is revoked. The stored token and Authorized are reset
    /// afterwards, which raises OnAuthorizedChanged(false) if it was true.
    /// </summary>
    private IEnumerator Disconnect()
    {
        if (Chat != null)
        {
            Chat.Disconnect();
        }

        yield return API.RevokeAccessToken();

        Options.TwitchToken = string.Empty;
        Authorized = false;
    }

    /// <summary>
    /// Returns the Future at once. A null or empty uri resolves it immediately with Unity's white
    /// texture; otherwise DownloadLogo fills it later.
    /// </summary>
    public Future<Texture2D> StartDownloadLogo(string uri)
    {
        Future<Texture2D>.Owner futureOwner = Future<Texture2D>.Create();

        if (string.IsNullOrEmpty(uri))
        {
            futureOwner.SetValue(Texture2D.whiteTexture);
        }
        else
        {
            StartCoroutine(DownloadLogo(uri, futureOwner));
        }

        return futureOwner.Future;
    }

    public Future<Texture2D> StartDownloadStreamerLogo()
    {
        return StartDownloadLogo(streamer.logo_url);
    }

    private static IEnumerator DownloadLogo(string uri, Future<Texture2D>.Owner futureOwner)
    {
        // The using block disposes the request on every exit from the coroutine, including the
        // early yield break.
        using (UnityWebRequest logo_download = UnityWebRequestTexture.GetTexture(uri, true))
        {
            yield return logo_download.Send();

            if (logo_download.isNetworkError)
            {
                Debug.LogError(logo_download.error);
                yield break;
            }

            Texture2D logo = DownloadHandlerTexture.GetContent(logo_download);
            futureOwner.SetValue(logo);
            yield break;
        }
    }

    /// <summary>
    /// Marks each viewer whose last message is older than Options.TwitchViewerInactivityTime; with
    /// a 10-minute limit, a viewer last seen 12 minutes ago is marked and one seen 9 minutes ago is
    /// kept.
    /// </summary>
    private void ClearInactiveViewers()
    {
        if (known_viewers == null)
        {
            return;
        }

        TimeSpan inactivityTime = Options.TwitchViewerInactivityTime;
        DateTime now = DateTime.Now;

        foreach (var pair in known_viewers)
        {
            Viewer viewer = pair.Value;
            if (now - viewer.last_seen > inactivityTime)
            {
                RemoveKnownViewer(pair.Value);
                // The viewer is still in known_viewers here, since it was only marked; the notice
                // goes through the chat rate limiter.
                if (viewer.joined_city != null && Options.TwitchLightMessagesOn)
                {
                    SendChatMessage(string.Format("{0} has been removed from {1} due to inactivity.", viewer.display_name, viewer.joined_city.CityName));
                }
            }
        }
    }

    /// <summary>
    /// Marks every viewer whose joined_city is this city; they leave on Update's next pruning pass.
    /// </summary>
    private void OnCityRaized(City city)
    {
        if (known_viewers == null)
        {
            return;
        }

        foreach (var pair in known_viewers)
        {
            Viewer viewer = pair.Value;
            if (viewer.joined_city == city)
            {
                RemoveKnownViewer(viewer);
            }
        }
    }

    private void RemoveMarkedViewers()
    {
        if (known_viewers == null)
        {
            return;
        }

        //remove marked viewers
        foreach (string username in marked_viewers)
        {
            Viewer viewer = null;
            if (known_viewers.TryGetValue(username, out viewer))
            {
                // OnViewerRemoved fires while the viewer is still stored. A username marked twice
                // is found only on its first entry, so the event fires once.
                OnViewerRemoved.SafeInvoke(viewer);
                known_viewers.Remove(username);
            }
        }
        marked_viewers.Clear();
    }

    /// <summary>
    /// Returns the stored Viewer if known, otherwise a new one that is not stored; callers that
    /// want it tracked must pass it to AddKnownViewer.
    /// </summary>
    public Viewer GetKnownOrTemporaryViewer(string username)
    {
        Viewer viewer;
        if (!known_viewers.TryGetValue(username, out viewer))
        {
            viewer = new Viewer
            {
                username = username,
            };
        }
        return viewer;
    }

    public void AddKnownViewer(Viewer viewer)
    {
        // Dictionary.Add throws if the username is already present.
        known_viewers.Add(viewer.username, viewer);
    }

    public void RemoveKnownViewer(Viewer viewer)
    {
        // Only marks the viewer; removal and OnViewerRemoved happen in RemoveMarkedViewers.
        marked_viewers.Add(viewer.username);
    }

    /// <summary>
    /// Raises OnViewerRemoved for the stored viewer without removing or marking it; the message
    /// argument is not read.
    /// </summary>
    public void SwitchViewerCity(Viewer viewer, Chat.Message message)
    {
        Viewer alreadyJoinedViewer = null;
        if (known_viewers.TryGetValue(viewer.username, out alreadyJoinedViewer))
        {
            OnViewerRemoved.SafeInvoke(alreadyJoinedViewer);
        }
    }

    /// <summary>
    /// Yields nothing before initialization, whereas GetKnownViewersEnumerable returns null then.
    /// </summary>
    public IEnumerator<Viewer> GetKnownViewersEnumerator()
    {
        if(known_viewers == null)
        {
            yield break;
        }

        foreach (KeyValuePair<string, Viewer> kvp in known_viewers)
        {
            yield return kvp.Value;
        }
    }

    public IEnumerable<Viewer> GetKnownViewersEnumerable()
    {
        // Returns the live Values collection, so later additions and removals show through it.
        return known_viewers != null ? known_viewers.Values : (IEnumerable<Viewer>)null;
    }

    public static event Action<bool> OnAuthorizedChanged;
    public static bool Authorized
    {
        get
        {
            return authorized;
        }
        set
        {
            // Setting the same value is ignored, so OnAuthorizedChanged fires only on real
            // transitions.
            if (value != authorized)
            {
                authorized = value;
                OnAuthorizedChanged.SafeInvoke(value);
            }
        }
    }

    /// <summary>
    /// Throws if the name is already registered. Names should be lowercase, because Chat_OnMessage
    /// looks them up after ToLowerInvariant.
    /// </summary>
    public void AddHandler(string name, CommandHandler handler)
    {
        handlers.Add(name, handler);
    }

    public event Action<Viewer> OnViewerRemoved;
    void Update()
    {
        // Pruning needs a TwitchVotes component that is not voting, so viewers are never removed
        // mid-vote; ClearInactiveViewers runs first so its marks apply in the same frame.
        if (Chat == null)
        {
            return;
        }

        if (Chat.IsConnected)
        {
            Chat.Update();

            if (twitchVotes != null && !twitchVotes.IsVoting)
            {
                ClearInactiveViewers();
                RemoveMarkedViewers();
            }
        }
    }

    private void LogAndSend(string message)
    {
        Debug.Log(message);
        // Sends outside the rate limiter and adds no timestamp to chatTimestampQueue.
        Chat.SendMessage(message);
    }

    public class Streamer
    {
        public string username;
        public string display_name;
        public string logo_url;
    }

    /// <summary>
    /// last_seen is refreshed by every chat message and drives inactivity pruning; joined_city is
    /// read by OnCityRaized and the inactivity notice.
    /// </summary>
    public class Viewer
    {
        public DateTime last_seen;
        public String username;
        public String display_name;
        public City joined_city;
        public bool hasVoted;
        public bool isSubscriber;
        public bool hasNamedFollower;
        public bool isSwithingCity;
    }

    private void Chat_OnMessage(Chat.Message message)
    {
        // Known or temporary, the viewer's name, timestamp and subscriber flag are refreshed on
        // every message.
        Viewer viewer = GetKnownOrTemporaryViewer(message.Username);
        viewer.username = message.Username;
        viewer.last_seen = message.Timestamp;
        viewer.display_name = message.DisplayName;
        viewer.isSubscriber = message.IsSubscriber;

        string[] textArray = message.TextArray;
        if (textArray.Length > 0)
        {
            // For example "Hello there" is looked up as "hello"; words with no entry or a null
            // handler are ignored.
            string secondaryMessage = textArray[0].ToLowerInvariant();

            //Handle additional commands
            CommandHandler handler = null;
            if (handlers != null && handlers.TryGetValue(secondaryMessage, out handler) && handler != null)
            {
                handler.Invoke(viewer, message);
            }
        }
    }

    private void Chat_OnLeave(string username)
    {
        // Marked as !leave does, so OnViewerRemoved is raised by the next pruning pass, not mid-vote.
        marked_viewers.Add(username);
    }

    private void InitHandlers()
    {
        handlers = new Dictionary<string, CommandHandler>();
    }

    private void OnAuthenticationFail(AuthServer.AuthenticationError authenticationError)
    {
        Debug.LogErrorFormat("Failed to authenticate. Error code: {0}", authenticationError);
        OnAuthenticationFailed.Invoke(authenticationError);
    }

    public void SendChatMessage(string chatMessage)
    {
        // Null or empty text is dropped before it reaches the limiter.
        if (string.IsNullOrEmpty(chatMessage))
        {
            return;
        }
        SendMessageToChat(chatMessage);
    }

    /// <summary>
    /// Sends immediately when no timestamps are queued. Otherwise it makes room by dropping expired
    /// stamps and sends only if fewer than 50 remain; a message that does not fit is discarded, not
    /// delayed.
    /// </summary>
    private void SendMessageToChat(string message)
    {
        if (Chat == null)
        {
            return;
        }
        DateTime nowTime = DateTime.Now;

        if (chatTimestampQueue.Count == 0)
        {
            chatTimestampQueue.Enqueue(nowTime);
            Chat.SendMessage(message);
        }
        else
        {
            // The oldest stamp is checked first; a full scan runs only if the window still looks
            // full.
            TimeSpan elapsedTime = nowTime - chatTimestampQueue.Peek();
            if (elapsedTime > chatCooldown)
            {
                chatTimestampQueue.Dequeue();
            }

            // The queue can exceed 50 through SendMessageBypassLimit: with 52 stamps and the
            // oldest three expired, the head is dequeued above (51), the scan removes two more
            // (49), and the message is sent.
            if (chatTimestampQueue.Count >= chatMessageLimit)
            {
                RemoveOldTimestamps();
            }

            if (chatTimestampQueue.Count < chatMessageLimit)
            {
                Chat.SendMessage(message);
                chatTimestampQueue.Enqueue(nowTime);
            }
        }
    }

    /// <summary>
    /// Ignores the limit but still records a timestamp, so bypassed messages count against later
    /// limited ones.
    /// </summary>
    public void SendMessageBypassLimit(string message)
    {
        DateTime nowTime = DateTime.Now;
        RemoveOldTimestamps();

        Chat.SendMessage(message);
        chatTimestampQueue.Enqueue(nowTime);
    }

    /// <summary>
    /// Dequeues from the head while the oldest stamp is older than chatCooldown; stamps are
    /// enqueued in time order, so stopping at the first fresh one leaves only stamps inside the
    /// window.
    /// </summary>
    private void RemoveOldTimestamps()
    {
        DateTime nowTime = DateTime.Now;

        if (chatTimestampQueue.Count > 0)
        {
            for (int i = 0; i < chatTimestampQueue.Count; ++i)
            {
                DateTime peekTimestamp = chatTimestampQueue.Peek();
                TimeSpan elapsedTime = nowTime - peekTimestamp;

                if (elapsedTime > chatCooldown)
                {
                    chatTimestampQueue.Dequeue();
                    // Because Count shrinks, --i keeps i at 0, so the loop only ends when the head
                    // is fresh or the queue is empty.
                    --i;
                }
                else
                {
                    break;
                }
            }
        }
    }

    public bool IsCityTwitchControlled(City city)
    {
        // True when the API is initialized and TwitchVotes reports at least one joined viewer.
        return API.IsInitialized && twitchVotes != null && twitchVotes.TotalJoinedViewerCount > 0;
    }

    public bool IsAuthorizing
    {
        get
        {
            // True only while an Authorize coroutine is tracked and authorization has not yet
            // succeeded.
            return auth_routine != null && !Authorized;
        }
    }

    public bool IsInitialized
    {
        get
        {
            // False until OnConnectToTwitch has created the API object.
            return API != null ? API.IsInitialized : false;
        }
    }
}
