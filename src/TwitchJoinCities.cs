/*
 * Tracks which Twitch chat viewers have joined which city, keeps a per-city count of joined
 * viewers, and shows viewer names on that city's followers. Chat commands (!join, !leave,
 * !mycity), city creation and razing, follower births and moves, and vote start and end all feed
 * into one shared state: each viewer's joined_city and hasNamedFollower flags, and the
 * joinedViewers count dictionary. Every count change raises the static OnJoinedViewersChanged
 * event. Removals requested while a vote runs are queued in markedForRemoval and applied when the
 * vote ends or is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Pools;
using TwitchUnity;
using UnityEngine;

[RequireComponent(typeof(TwitchAPI))]
public class TwitchJoinCities : MonoBehaviour {

    /// <summary>
    /// Static, so subscribers outlive any single instance; OnDestroy clears it by assigning null.
    /// </summary>
    public static event Action<City, int> OnJoinedViewersChanged;

    public List<City> joinableCities = new List<City>();

    private TwitchAPI twitch;
    private TwitchVotes twitchVotes;

    /// <summary>
    /// Joined-viewer count per city; cities with no entry report -1 from GetJoinedViewersCount.
    /// </summary>
    private Dictionary<City, int> joinedViewers = new Dictionary<City, int>();

    /// <summary>
    /// Viewers whose removal arrived during a vote, held until RemoveMarkedViewers runs.
    /// </summary>
    private readonly List<TwitchAPI.Viewer> markedForRemoval = new List<TwitchAPI.Viewer>();

    public float messageCooldown = 5f;

    /// <summary>
    /// Hooks up only after the world finishes loading, because the handlers need
    /// Map.current.cities.
    /// </summary>
    void Start() {
        Map.current.OnWorldFinishedLoading += OnWorldLoaded;
        TwitchAPI.OnAuthorizedChanged += OnAuthorizedChanged;
    }

    private void OnWorldLoaded() {
        twitchVotes = GetComponent<TwitchVotes>();
        // twitch and twitchVotes are assigned here and nowhere else, so every handler registered
        // below depends on this having run.
        twitch = GetComponent<TwitchAPI>();

        twitch.AddHandler("!join", OnJoinCity);
        twitch.AddHandler("!leave", OnLeaveCity);
        twitch.AddHandler("!mycity", OnMyCity);

        foreach (City city in Map.current.cities) {
            MakeCityJoinable(city);
        }

        Map.current.OnCityCreated += OnCityCreated;
        Map.current.OnCityRaized += OnCityRazed;
        Follower.OnAnyFollowerBorn += OnFollowerBorn;
        Follower.OnAnyFollowerMoved += OnFollowerMoved;

        twitch.OnViewerRemoved += MoveViewerOutOfCity;
        twitchVotes.OnVotingEnded += RemoveMarkedViewers;
        twitchVotes.OnVotingSkipped += OnVotingSkipped;
    }

    private void OnAuthorizedChanged(bool value) {
        if (value == false) {
            //Clear the names of the followers when de-authorize.
            var allFollowers = Map.current.cities.SelectMany(c => c.followers);
            foreach (var follower in allFollowers) {
                follower.TwitchViewer = Maybe<TwitchAPI.Viewer>.Nothing;
            }
        }
    }

    void OnDestroy() {
        // Assigning null drops every subscriber of the static event, not only this instance's.
        OnJoinedViewersChanged = null;
        TwitchAPI.OnAuthorizedChanged -= OnAuthorizedChanged;

        if (Map.current != null) {
            Map.current.OnCityCreated -= OnCityCreated;
            Map.current.OnCityRaized -= OnCityRazed;
            Map.current.OnWorldFinishedLoading -= OnWorldLoaded;
        }

        Follower.OnAnyFollowerMoved -= OnFollowerMoved;
        Follower.OnAnyFollowerBorn -= OnFollowerBorn;

        if (twitch) {
            twitch.OnViewerRemoved -= MoveViewerOutOfCity;
        }

        if (twitchVotes) {
            twitchVotes.OnVotingEnded -= RemoveMarkedViewers;
            twitchVotes.OnVotingSkipped -= OnVotingSkipped;
        }
    }

    private bool OnJoinCity(TwitchAPI.Viewer viewer, TwitchUnity.Chat.Message message) {
        // A viewer already in a city cannot switch during a vote, but a viewer with no city can
        // still join.
        if (viewer.joined_city != null && twitchVotes.IsVoting) {
            SendCityChatMessage("Switching city is disabled during voting.");
            return false;
        }

        string[] textArray = message.TextArray;
        if (textArray.Length > 1) {
            City city;
            // Takes everything after the command word, so multi-word names survive; for "!join New
            // York", where the first entry is "!join" (length 5), the substring starts at index 6
            // and gives "New York".
            string userCityRequest = message.Text.Substring(textArray[0].Length + 1);
            // "random" is matched case-insensitively and ignoring surrounding spaces; with no
            // joinable cities it falls through to the fuzzy lookup instead.
            if (userCityRequest.ToLower().Trim() == "random" && joinableCities.Count > 0) {
                city = joinableCities[UnityEngine.Random.Range(0, joinableCities.Count)];
            }
            else {
                city = Map.FindCityFuzzy(userCityRequest, joinableCities);
            }

            if (city != null) {
                if (viewer.joined_city != null) {
                    if (viewer.joined_city == city) {
                        SendCityChatMessage($"{viewer.display_name} tried to join {viewer.joined_city.CityName} but is already joined to it.");
                        return false;
                    }
                    else {
                        City oldCity = viewer.joined_city;
                        // The old city is captured before the API call so the chat message can
                        // still name it.
                        twitch.SwitchViewerCity(viewer, message);

                        AddViewerToCity(viewer, city);

                        SendCityChatMessage($"{viewer.display_name} left {oldCity.CityName} and instead joined {viewer.joined_city.CityName}.");
                        return true;
                    }
                }
                else {
                    twitch.AddKnownViewer(viewer);
                    AddViewerToCity(viewer, city);
                    SendCityChatMessage($"{viewer.display_name} joined city {viewer.joined_city.CityName}");

                    return true;
                }
            }
        }

        // Returns true only when the viewer's city actually changed.
        return false;
    }

    /// <summary>
    /// Sets the viewer's city, raises the count, tries to give the viewer a follower name, then
    /// reports the new count.
    /// </summary>
    void AddViewerToCity(TwitchAPI.Viewer viewer, City city) {
        viewer.joined_city = city;
        if (joinedViewers.ContainsKey(city)) {
            ModifyJoinedViewers(city, x => x + 1);
        }
        else {
            // First viewer of a city that has no count entry yet starts it at 1.
            AddJoinedViewers(city, 1);
        }

        OnViewerJoinCity(viewer, city);
        OnJoinedViewersChanged.SafeInvoke(city, GetJoinedViewersCount(city));
    }

    private bool OnLeaveCity(TwitchAPI.Viewer viewer, TwitchUnity.Chat.Message message) {
        if (viewer.joined_city == null) {
            SendCityChatMessage($"{viewer.display_name} is not joined to any city.");
            return false;
        }

        if (twitchVotes.IsVoting) {
            SendCityChatMessage("Leaving is disabled during voting.");
            return false;
        }

        SendCityChatMessage($"{viewer.display_name} leaves city {viewer.joined_city.CityName}");
        // The count is not changed here; that happens in MoveViewerOutOfCity, which runs on the
        // API's OnViewerRemoved event.
        twitch.RemoveKnownViewer(viewer);


        return true;
    }

    private bool OnMyCity(TwitchAPI.Viewer viewer, TwitchUnity.Chat.Message message) {
        string result = viewer.joined_city != null
            ? $"{viewer.display_name} is joined to city {viewer.joined_city.CityName}."
            : $"{viewer.display_name} is not joined to any city.";
        SendCityChatMessage(result);

        return false;
    }

    /// <summary>
    /// Join, leave and query replies are only sent when the heavy-messages option is on.
    /// </summary>
    private void SendCityChatMessage(string chatMessage) {
        if (!Options.TwitchHeavyMessagesOn) {
            return;
        }

        twitch.SendChatMessage(chatMessage);
    }

    private void MoveViewerOutOfCity(TwitchAPI.Viewer viewer) {
        if (viewer == null || viewer.joined_city == null) {
            return;
        }

        // During a vote the viewer is only queued, so the count and follower names stay unchanged
        // until the vote ends.
        if (twitchVotes.IsVoting) {
            markedForRemoval.Add(viewer);
        }
        else {
            ModifyJoinedViewers(viewer.joined_city, x => x - 1);
            OnViewerLeaveCity(viewer, viewer.joined_city);
            OnJoinedViewersChanged.SafeInvoke(viewer.joined_city, GetJoinedViewersCount(viewer.joined_city));
        }
    }

    /// <summary>
    /// Registers the city and gives it a zero count, unless it is already joinable or already has a
    /// count.
    /// </summary>
    public void MakeCityJoinable(City city) {
        if (joinableCities.Contains(city) == false) {
            joinableCities.Add(city);

            if (joinedViewers.ContainsKey(city) == false) {
                AddJoinedViewers(city, 0);
            }
        }
    }

    public void RemoveCityJoinable(City city) {
        if (joinableCities.Contains(city)) {
            joinableCities.Remove(city);
            // Dropping the count entry also reports 0 for the city.
            RemoveJoinedViewers(city);
        }
    }

    private void OnCityCreated(City city) {
        MakeCityJoinable(city);
    }

    private void OnCityRazed(City city) {
        if (twitch.IsInitialized == false) {
            return;
        }

        if (Options.TwitchLightMessagesOn) {
            twitch.SendChatMessage($"{city.CityName} was sadly razed! All of its joined viewers are now roaming free.");
        }

        // This local list holds the razed city's viewers and is not the count dictionary field of
        // the same name. Matches are gathered first so removal happens outside the enumeration of
        // known viewers.
        var joinedViewers = ListPool<TwitchAPI.Viewer>.Instance.Borrow();
        foreach (var viewer in twitch.GetKnownViewersEnumerable()) {
            if (viewer.joined_city == city) {
                joinedViewers.Add(viewer);
            }
        }

        foreach (var viewer in joinedViewers) {
            twitch.RemoveKnownViewer(viewer);
        }

        ListPool<TwitchAPI.Viewer>.Instance.Release(joinedViewers);
        // The city stops being joinable only after its viewers are removed.
        RemoveCityJoinable(city);
    }

    public int GetTotalViewersJoinedCount() {
        if (joinedViewers == null) {
            return int.MinValue;
        }

        return joinedViewers.Values.Sum();
    }

    private void AddJoinedViewers(City city, int viewerCount) {
        if (!joinedViewers.ContainsKey(city)) {
            joinedViewers.Add(city, viewerCount);
            OnJoinedViewersChanged.SafeInvoke(city, viewerCount);
        }
    }

    private void RemoveJoinedViewers(City city) {
        // The event fires only if the city actually had an entry.
        if (joinedViewers.Remove(city)) {
            OnJoinedViewersChanged.SafeInvoke(city, 0);
        }
    }

    /// <summary>
    /// Applies the modifier to an existing count and does nothing for cities without an entry. The
    /// stored value is floored at 0, so 0 with x - 1 logs an error and stays 0.
    /// </summary>
    private void ModifyJoinedViewers(City city, Func<int, int> modifier) {
        int viewersJoined;
        if (joinedViewers.TryGetValue(city, out viewersJoined)) {
            var newViewerCount = modifier(viewersJoined);

            if (newViewerCount < 0) {
                Debug.LogError("Number of joined viewers are negative.");
            }

            // Clamping in case of a bug.
            joinedViewers[city] = Mathf.Max(newViewerCount, 0);
            OnJoinedViewersChanged.SafeInvoke(city, newViewerCount);
        }
    }

    private void OnFollowerMoved(Follower follower, City newCity) {
        // Followers with a custom name keep it and are never given or stripped of a viewer name.
        if (twitch.IsInitialized == false || follower.isRenamed) {
            return;
        }

        // Revert the name if it was changed.
        if (follower.TwitchViewer.HasValue) {
            // Frees the viewer so it can name another follower in its own city.
            var viewer = follower.TwitchViewer.Value;
            viewer.hasNamedFollower = false;

            follower.CurrentName = string.Empty;
            follower.TwitchViewer = Maybe<TwitchAPI.Viewer>.Nothing;
        }

        // See if any viewer of the new city can be assigned to the follower.
        foreach (var try_viewer in TwitchAPI.GetInstance().GetKnownViewersEnumerable()) {
            if (try_viewer.joined_city == newCity && try_viewer.hasNamedFollower == false) {
                follower.TwitchViewer = Maybe.Just(try_viewer);
                follower.CurrentName = try_viewer.display_name;
                try_viewer.hasNamedFollower = true;
                return;
            }
        }
    }

    private void OnFollowerBorn(Follower follower) {
        if (twitch.IsInitialized == false) {
            return;
        }

        // See if any viewer of the city can be assigned to the follower.
        foreach (var try_viewer in TwitchAPI.GetInstance().GetKnownViewersEnumerable()) {
            // Same first-free-viewer rule as for moves, matched against the follower's home city.
            if (try_viewer.joined_city == follower.homeCity && try_viewer.hasNamedFollower == false) {
                follower.TwitchViewer = Maybe.Just(try_viewer);
                follower.CurrentName = try_viewer.display_name;
                try_viewer.hasNamedFollower = true;
                return;
            }
        }
    }

    /// <summary>
    /// The vote data is not read, which lets OnVotingSkipped pass null.
    /// </summary>
    private void RemoveMarkedViewers(Dictionary<City, VoteData> voteData) {
        foreach (var viewer in markedForRemoval) {
            twitch.RemoveKnownViewer(viewer);
        }
        markedForRemoval.Clear();
    }

    void OnVotingSkipped() {
        RemoveMarkedViewers(null);
    }

    public int GetJoinedViewersCount(City city) {
        return joinedViewers.ContainsKey(city) ? joinedViewers[city] : -1;
    }

    /// <summary>
    /// Empties only the counts; joinableCities and the viewers' joined_city values are left as they
    /// are.
    /// </summary>
    public void Clear() {
        joinedViewers.Clear();
    }

    public void OnViewerJoinCity(TwitchAPI.Viewer viewer, City city) {
        // A viewer names at most one follower.
        if (viewer.hasNamedFollower) {
            return;
        }

        var followers = city.followers.AsEnumerable();
        // Picks the first follower in the city with no viewer and no custom name; if there is
        // none, nothing changes.
        var follower = followers.Find(f => !f.TwitchViewer.HasValue && !f.isRenamed);

        follower.Do(f => {
            f.TwitchViewer = Maybe.Just(viewer);
            f.CurrentName = viewer.display_name;
            viewer.hasNamedFollower = true;
        });
    }

    public void OnViewerLeaveCity(TwitchAPI.Viewer viewer, City city) {
        // Remove from current follower.
        var followers = viewer.joined_city.followers.AsEnumerable();
        var follower = followers.Find(f => f.TwitchViewer.HasValue && f.TwitchViewer.Value == viewer);
        follower.Do(f => {
            f.TwitchViewer = Maybe.Nothing;
            f.CurrentName = string.Empty;
            // Picks a random replacement from viewers joined to the follower's home city,
            // excluding the leaving viewer, any viewer already naming a follower, and any viewer
            // already set on a follower of that city.
            f.TwitchViewer = TwitchAPI.GetInstance().GetKnownViewersEnumerable().Where(v => v.joined_city == f.homeCity && v != viewer && !v.hasNamedFollower && !f.homeCity.followers.Any(cityFollower => cityFollower.TwitchViewer == v)).ToList().RandomElement();
            viewer.hasNamedFollower = false;

            // The follower only takes the replacement's name when a candidate was found; otherwise
            // it keeps the empty name.
            if (f.TwitchViewer.HasValue) {
                f.TwitchViewer.Value.hasNamedFollower = true;
                f.CurrentName = f.TwitchViewer.Value.display_name;
            }
        });
    }

    public void IncreaseViewerCount(City city) {
        ModifyJoinedViewers(city, x => x + 1);
    }

    public void DecreaseViewerCount(City city) {
        ModifyJoinedViewers(city, x => x - 1);
    }

    /// <summary>
    /// Like MakeCityJoinable's count setup, but it does not add the city to joinableCities.
    /// </summary>
    public void AddCityToJoinedDictionary(City city) {
        if (!joinedViewers.ContainsKey(city)) {
            AddJoinedViewers(city, 0);
        }
    }
}
