/*
 * Runs a Twitch chat poll on a new commandment and applies its outcome to the map's cities.
 * AddNewCommandment starts a coroutine that disables game control, rebuilds the per-city vote
 * tallies, announces the poll in chat and raises OnVotingStarted. It then waits until the poll
 * duration has passed or every joined viewer has voted, and raises OnVotingEnded. While the poll
 * runs, chat !like and !dislike commands feed the tallies. ContinueGame then judges the
 * commandment in each city from its votes, FinalizeVoting shows the reactions and clears the
 * commandment, and SkipVoting ends the poll early with no votes counted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Controls Twitch Votes
/// </summary>
[RequireComponent(typeof(TwitchAPI))]
public class TwitchVotes : MonoBehaviour {

    [SerializeField]
    private GameController gameController;

    [SerializeField]
    private GameTimeSpeeds gameTimeSpeeds;

    public event Action<TwitchUnity.VoteData, City> OnNewVote;
    public event Action<Commandment> OnVotingStarted;
    public event Action<Dictionary<City, TwitchUnity.VoteData>> OnVotingEnded;
    public event Action OnVotingSkipped;

    /// <summary>
    /// Uses the current Options value, while the poll itself runs against the duration copied when
    /// it started.
    /// </summary>
    public float VoteTimeLeft { get { return Options.TwitchPollDuration - timer; } }

    /// <summary>
    /// Indicates if the game is in voting state.
    /// </summary>
    public bool IsVoting { get { return isVoting; } }

    /// <summary>
    /// Indicates if the first vote has not been cast yet.
    /// </summary>
    public bool IsWaitingForFirstVote { get { return !hasFirstVoteCast; } }

    /// <summary>
    /// Total time of votring.
    /// </summary>
    public float VoteTime { get { return Options.TwitchPollDuration; } }

    /// <summary>
    /// Indicates if the game is in voting state.
    /// </summary>
    private bool isVoting = false;

    /// <summary>
    /// Used to keep track of the first vote.
    /// </summary>
    private bool hasFirstVoteCast = false;

    /// <summary>
    /// Seconds elapsed in the running poll; it advances only once the first vote has come in.
    /// </summary>
    private float timer = 50f;

    /// <summary>
    /// Votes accepted this round, compared each frame with the number of joined viewers so the poll
    /// can end early.
    /// </summary>
    private int castVoteCount = 0;

    private TwitchAPI twitch;

    /// <summary>
    /// Per-city tallies for the current poll, reseeded from the joinable cities at each start and
    /// passed whole to OnVotingEnded listeners.
    /// </summary>
    private Dictionary<City, TwitchUnity.VoteData> viewerVotes = new Dictionary<City, TwitchUnity.VoteData>();

    public TwitchJoinCities TwitchJoinCities { get; private set; }

    /// <summary>
    /// Returns int.MinValue when no TwitchJoinCities component was found on this object.
    /// </summary>
    public int TotalJoinedViewerCount {
        get {
            return TwitchJoinCities != null
                ? TwitchJoinCities.GetTotalViewersJoinedCount()
                : int.MinValue;
        }
    }

    private Commandment newCommandment;

    private void Start() {
        twitch = TwitchAPI.GetInstance();
        if (twitch == null) {
            this.LogWarning();
        }

        // Subscribe to the twitch vote activation
        twitch.AddHandler("!like", AddNewVote);
        // Both commands go to the same handler, which reads the first word of the message to tell
        // them apart.
        twitch.AddHandler("!dislike", AddNewVote);

        if (gameController == null) {
            Debug.LogWarning("Instance of GameController missing. Check the inspector.", this);
        }

        TwitchJoinCities = GetComponent<TwitchJoinCities>();

        // Subscribe to twitch authorization changes.
        TwitchAPI.OnAuthorizedChanged += OnAuthorizedChanged;
    }

    private void OnDestroy() {
        TwitchAPI.OnAuthorizedChanged -= OnAuthorizedChanged;
    }

    private void OnAuthorizedChanged(bool value) {
        if (!value) {
            // On deauthorization, the joined-city data held by TwitchJoinCities is cleared.
            TwitchJoinCities.Clear();
        }
    }

    /// <summary>
    /// Signal a new commandment that should be voted on at the end of the game day.
    /// </summary>
    public void AddNewCommandment(Commandment commandment) {
        newCommandment = commandment;
        // Only the latest commandment is kept; FinalizeVoting and ContinueGame act on this stored
        // value.
        StartCoroutine(VotingRoutine(commandment));
    }

    public void ContinueGame() {
        if (newCommandment != null) {
            // Once FinalizeVoting or SkipVoting has set the commandment to null, this only
            // re-enables control.
            AddResultsToCities(newCommandment);
        }

        gameController.EnableControl();
    }

    public void FinalizeVoting() {
        if (newCommandment != null) {
            CommandmentManager.GetInstance().ShowCityReactionsOfCommandmentAndUpdateTablet(newCommandment);
            newCommandment = null;
        }
    }

    public void SkipVoting() {
        if (isVoting) {
            isVoting = false;
            // Setting the timer to the full duration makes VoteTimeLeft read zero. Stopping
            // coroutines ends VotingRoutine before it can raise OnVotingEnded.
            timer = Options.TwitchPollDuration;
            StopAllCoroutines();

            foreach (var vote in viewerVotes.Values) {
                vote.ResetVotes();
            }

            if (Options.TwitchVoteMessagesOn) {
                twitch.SendChatMessage("Voting was skipped! Changing cities is now enabled.");
            }

            foreach (var city in Map.current.cities) {
                if (city.isRazed) {
                    continue; // If the city has been razed then there is nothing left to do
                }
                // With the poll skipped, every standing city judges the commandment as if it had
                // received no votes.
                city.cProps.faith.JudgeAndAddNewCommandment(newCommandment);
            }

            FinalizeVoting();
            OnVotingSkipped.SafeInvoke();
        }

        // Runs even when no poll is active; after a skip the commandment is already null, so this
        // only re-enables control.
        ContinueGame();
    }

    /// <summary>
    /// When the voting starts this routine will run until all the votes are cast or the time runs out.
    /// </summary>
    private IEnumerator VotingRoutine(Commandment commandment) {
        isVoting = true;
        // Take a local copy of the default poll duration
        // so it can't change in the middle of a poll
        var pollDuration = Options.TwitchPollDuration;

        InitializeVotingRoutine(commandment);

        if (OnVotingStarted != null) {
            OnVotingStarted(commandment);
        }

        timer = 0f;

        // Example: with 30 s and 5 joined viewers, the poll ends at the fifth vote or 30 s after
        // the first one. With no joined viewers it ends at once, because 0 < 0 is false.
        while (timer < pollDuration && castVoteCount < TwitchJoinCities.GetTotalViewersJoinedCount()) {
            if (hasFirstVoteCast) {
                timer += Time.unscaledDeltaTime;
            }
            yield return null;
        }
        // Pinning the timer to the copied duration makes VoteTimeLeft zero when the loop exits
        // early, as long as the option has not changed.
        timer = pollDuration;

        // End voting.
        if (OnVotingEnded != null) {
            OnVotingEnded(viewerVotes);
        }

        isVoting = false;

        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.twitchVoteEnded, 1);      
        if (Options.TwitchVoteMessagesOn) {
            twitch.SendChatMessage("Voting has ended! Changing cities is now enabled.");
        }
    }

    private bool AddNewVote(TwitchAPI.Viewer viewer, TwitchUnity.Chat.Message message) {
        // Rejects viewers not in a city, viewers who already voted this round, and any message
        // outside a poll; returning false reports that no vote was taken.
        if (viewer.joined_city == null || viewer.hasVoted || IsVoting == false) {
            return false;
        }
        int vote = 0;
        // Only the first word decides the vote: 1 for like, 2 for dislike, 0 for anything else.
        switch (message.TextArray.Length > 0 ? message.TextArray[0] : null) {
            case "!like": {
                    vote = 1;
                    break;
                }
            case "!dislike": {
                    vote = 2;
                    break;
                }
            default: {
                    break;
                }
        }

        bool castedVote = vote != 0;
        if (castedVote) {
            AddNewVote(viewer, vote == 1);
        }

        return castedVote;
    }

    private void AddNewVote(TwitchAPI.Viewer viewer, bool yes) {
        TwitchUnity.VoteData data = null;

        if (yes == true) {
            data = GetVoteData(viewer.joined_city);
            data.yesVotes++;
            if (Options.TwitchSubWeightOn == true) {
                // Subscribers weigh more only in the score: with a weight of 3, a subscriber's
                // like adds 1 to yesVotes and 3 to yesScore.
                data.yesScore += (viewer.isSubscriber) ? Options.TwitchSubVoteWeight : 1;
            }
            else {
                data.yesScore += 1;
            }
        }
        else {
            data = GetVoteData(viewer.joined_city);
            data.noVotes++;
            if (Options.TwitchSubWeightOn == true) {
                data.noScore += (viewer.isSubscriber) ? Options.TwitchSubVoteWeight : 1;
            }
            else {
                data.noScore += 1;
            }
        }

        if (data != null) {
            hasFirstVoteCast = true;
            castVoteCount++; // increment the number of votes cast
            viewer.hasVoted = true;
            // Refreshes the city's joined count and stores this voter's name and choice on the
            // shared tally, so OnNewVote listeners can show who voted.
            data.totalJoined = TwitchJoinCities.GetJoinedViewersCount(viewer.joined_city);
            data.displayName = viewer.display_name;
            data.yesVote = yes;

            if (OnNewVote != null) {
                OnNewVote(data, viewer.joined_city);
            }

            var clip = yes ? GlobalSFXStore.StoreUI.twitchVoteYes : GlobalSFXStore.StoreUI.twitchVoteNo;
            SFXPlayer.Instance.PlayOneShot(clip, 1);
        }
    }

    public TwitchUnity.VoteData GetVoteData(City city) {
        TwitchUnity.VoteData data = null;
        if (viewerVotes.TryGetValue(city, out data) == false) {
            // A city missing from the seeded tallies gets an empty entry on first request, so
            // callers always receive data.
            viewerVotes.Add(city, data = new TwitchUnity.VoteData());
        }
        return data;
    }

    private void AddResultsToCities(Commandment commandment) {
        foreach (var city in Map.current.cities) {
            if (city.isRazed) {
                continue; // If the city has been razed then there is nothing left to do
            }

            // A city with at least one vote is judged by its yes ratio; a city without votes falls
            // back to the plain judgement.
            if (viewerVotes.ContainsKey(city) && viewerVotes[city].GetTotalVotes > 0) {
                city.cProps.faith.JudgeAndAddCommandmentFromVotes(commandment, viewerVotes[city].GetCurrentYesRatio);
            }
            else {
                city.cProps.faith.JudgeAndAddNewCommandment(commandment);
            }
        }
    }

    private float GetYesVoteRatio(City city) {
        if (viewerVotes.ContainsKey(city)) {
            var voteData = viewerVotes[city];
            return voteData.GetCurrentYesRatio;
        }
        else {
            UnityEngine.Debug.LogErrorFormat("City {0} missing in viewerVotes dictionary.", city.CityName);
            // -1 marks a city without a tally, after an error is logged.
            return -1f;
        }
    }

    private void InitializeVotingRoutine(Commandment commandment) {
        gameController.DisableControl();

        ResetVotingData();
        // Each joinable city starts with an empty tally that already holds the number of viewers
        // who joined it.
        foreach (var city in TwitchJoinCities.joinableCities) {
            var data = new TwitchUnity.VoteData();
            data.totalJoined = TwitchJoinCities.GetJoinedViewersCount(city);
            viewerVotes.Add(city, data);
        }

        var foundation = commandment.CurrentFoundation;
        var commStatement = TabletGUI.CreateTextFromCommandment(foundation.condition, foundation.action, foundation.target);
        if (Options.TwitchVoteMessagesOn) {
            twitch.SendMessageBypassLimit(string.Format("Voting has now started. Type !like or !dislike to vote on \"{0}\"", commStatement));
        }
    }

    /// <summary>
    /// Reset the data from the previous round of voting on a new commandment.
    /// </summary>
    private void ResetVotingData() {
        castVoteCount = 0;
        hasFirstVoteCast = false;
        // Clears every known viewer's voted flag so each can vote once more in the new round.
        var viewers = twitch.GetKnownViewersEnumerator();
        while (viewers.MoveNext()) {
            viewers.Current.hasVoted = false;
        }
        viewerVotes.Clear();
    }

    public void GenerateFakeVote(TwitchAPI.Viewer viewer, bool yesVote) {
        // Goes straight to tallying, skipping the chat handler's checks for a joined city, an
        // earlier vote or an active poll.
        AddNewVote(viewer, yesVote);
    }
}
