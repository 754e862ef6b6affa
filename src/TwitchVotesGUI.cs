/*
 * Drives the on-screen panel for a Twitch vote, reacting to events raised by TwitchVotes and
 * TwitchJoinCities. OnVotingStarted swaps the scene objects, fills in the commandment icons and
 * builds one row per joinable city. OnNewVote updates that city's row and floats the voter's name
 * upward, and Update redraws the countdown each frame while the component is enabled. The continue
 * button takes two presses: the first reveals the per-city results, the second closes the panel
 * and continues the game. Skipping goes through a confirmation dialog.
 */
using Behaviors;
using Behaviors.Unscaled;
using Smooth.Algebraics;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TwitchVotesGUI : MonoBehaviour {
    [SerializeField]
    private TwitchVotes twitchVotes;

    [SerializeField]
    private TwitchJoinCities twitchCities;

    public CommandmentManager commandmentManager;

    public GameController gameController;

    [Space]
    public Text timerWaitingText;
    public Text timerText;
    public Image timerImage;

    [Space]
    [SerializeField]
    private Button skipButton;

    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private Dialog skipConfirmDialog;

    [SerializeField]
    private Text continueButtonText;

    [Space]
    public Text commandmentText;
    public Image commandmentConditionImage;
    public Image commandmentActionImage;
    public Image commandmentTargetImage;

    [Space]
    public TwitchCityVotesGUI cityVotesGUIPrefab;
    public RectTransform cityVotesGUIsParent;

    [Space]
    public GameObject yesVotePrefab;
    public GameObject noVotePrefab;
    public RectTransform yesVotesArea;
    public RectTransform noVotesArea;

    [Space]
    [SerializeField]
    private TwitchHelpMenu helpMenu;

    /// Contains world objects that should be enabled when displaying the voting GUI.
    [Space]
    public List<GameObject> enableList = new List<GameObject>();

    /// Contains world objects that should be disabled when displaying the voting GUI.
    public List<GameObject> disableList = new List<GameObject>();

    /// Contains world objects that should be enabled when displaying the result GUI.
    public List<GameObject> resultsEnableList = new List<GameObject>();

    /// Contains world objects that should be disabled when displaying the result GUI.
    public List<GameObject> resultsDisableList = new List<GameObject>();

    /// The colors of the timer image, going (in order) in a gradient during Twitch voting.
    public Color[] timerImageColors = { Color.green, Color.yellow, Color.red };

    public List<TwitchCityVotesGUI> CityVotesGUIs { get; private set; }

    public Func<string> WaitingText { get; private set; }

    private bool showingResult;

    /// <summary>
    /// The component starts disabled, so Update, which calls WaitingText, runs only between
    /// OnVotingStarted and Close.
    /// </summary>
    private void Awake() {
        CityVotesGUIs = new List<TwitchCityVotesGUI>();

        twitchVotes.OnVotingStarted += OnVotingStarted;
        twitchVotes.OnVotingEnded += OnVotingEnded;
        twitchVotes.OnNewVote += OnNewVote;
        TwitchJoinCities.OnJoinedViewersChanged += OnJoin;

        continueButton.onClick.AddListener(OnContinueButtonPressed);

        enabled = false;
    }

    public void OnSkipButtonPressed() {
        skipConfirmDialog.Show("Are you sure that you want to skip voting. People might get upset.", SkipAndClose);
    }

    private void SkipAndClose() {
        if (twitchVotes.IsVoting) {
            helpMenu.SetState(TwitchHelpMenu.CommandState.General);
            // Because of the IsVoting check, a confirmation that arrives after the poll has ended
            // does nothing.
            twitchVotes.SkipVoting();
            Close();
        }
    }

    public void OnContinueButtonPressed() {
        if (!showingResult) {
            ShowFaithResult();
        }
        else {
            Close();
            // Close has already finalized the commandment, so ContinueGame here only re-enables
            // control.
            twitchVotes.ContinueGame();
        }
    }

    private void Close() {
        // Undoes the object swap made by OnVotingStarted, gives back camera and game control, and
        // shows the city reactions through FinalizeVoting.
        enabled = false;
        enableList.ForEach(obj => obj.SetActive(false));
        disableList.ForEach(obj => obj.SetActive(true));
        // Row objects are destroyed and the list is emptied so the next poll builds fresh rows.
        CityVotesGUIs.ForEach(item => Destroy(item.gameObject));
        CityVotesGUIs.Clear();

        gameController.EnableControl();
        CameraController.instance.enabled = true;

        twitchVotes.FinalizeVoting();
    }

    private void OnDestroy() {
        twitchVotes.OnVotingStarted -= OnVotingStarted;
        twitchVotes.OnVotingEnded -= OnVotingEnded;
        twitchVotes.OnNewVote -= OnNewVote;
        TwitchJoinCities.OnJoinedViewersChanged -= OnJoin;
    }

    private void OnVotingStarted(Commandment commandment) {
        timerImage.fillAmount = 1;

        enabled = true;
        enableList.ForEach(obj => obj.SetActive(true));
        disableList.ForEach(obj => obj.SetActive(false));

        resultsEnableList.ForEach(obj => obj.SetActive(false));
        resultsDisableList.ForEach(obj => obj.SetActive(true));

        CameraController.instance.enabled = false;

        //Initialize buttons
        skipButton.interactable = true;
        // Continue stays locked until OnVotingEnded unlocks it.
        continueButton.interactable = false;
        continueButtonText.text = "Show Result";
        showingResult = false;

        commandmentText.text = commandment.Description;

        var foundation = commandment.CurrentFoundation;
        var condition = foundation.condition;
        var action = foundation.action;
        var target = foundation.target;

        commandmentConditionImage.sprite = commandmentManager.GetWordSprite(condition);
        commandmentActionImage.sprite = commandmentManager.GetVerbSprite(action);
        commandmentTargetImage.sprite = commandmentManager.GetWordSprite(target);

        var styleIndex = 0;
        // OrderBy on a bool puts false first, so cities with viewers come before empty ones, each
        // group keeping its order. ToList runs the Select in that order, so styleIndex leaves even
        // rows with the prefab background and makes odd rows transparent.
        CityVotesGUIs = twitchVotes.TwitchJoinCities.joinableCities
                                    .OrderBy(city => twitchVotes.TwitchJoinCities.GetJoinedViewersCount(city) == 0)
                                    .Select(city => {
                                        var viewerCount = twitchVotes.TwitchJoinCities.GetJoinedViewersCount(city);

                                        var cityVotesGUI = Instantiate(cityVotesGUIPrefab, cityVotesGUIsParent);
                                        cityVotesGUI.name = city.CityName;
                                        cityVotesGUI.cityImage.sprite = city.citySymbolSprite;
                                        cityVotesGUI.cityNameText.text = city.CityName;
                                        cityVotesGUI.city = city;
                                        cityVotesGUI.backgroundImage.color = styleIndex % 2 == 0 ? cityVotesGUI.backgroundImage.color : new Color(0f, 0f, 0f, 0f);
                                        cityVotesGUI.viewerCountText.text = viewerCount.ToString();
                                        cityVotesGUI.ShowVoting();
                                        cityVotesGUI.SetHasViewers(viewerCount > 0);
                                        styleIndex++;
                                        return cityVotesGUI;
                                    })
                                    .ToList();

        var timeSinceStarted = Closures.Time;
        // The dots cycle from one to three as whole seconds pass: a value of 4.5 gives 4 % 3 + 1 =
        // 2 dots. After the first vote the text is empty until the poll ends, and then it reads
        // FINISHED.
        WaitingText = () => twitchVotes.IsWaitingForFirstVote ? "WAITING" + string.Join(string.Empty, Enumerable.Repeat(".", Mathf.FloorToInt(timeSinceStarted()) % 3 + 1).ToArray())
                    : twitchVotes.IsVoting ? string.Empty
                    : "FINISHED";

        // The continue button stays unhighlighted until OnVotingEnded makes it clickable and
        // highlights it.
        ObjectHighlighter.GetInstance().HighlightObject(continueButton.gameObject, false);

        helpMenu.SetState(TwitchHelpMenu.CommandState.Vote);
    }

    /// <summary>
    /// Present the results for each city.
    /// </summary>
    private void OnVotingEnded(Dictionary<City, TwitchUnity.VoteData> results) {
        continueButton.interactable = true;

        ObjectHighlighter.GetInstance().HighlightObject(continueButton.gameObject);
        helpMenu.SetState(TwitchHelpMenu.CommandState.General);
        continueButtonText.text = "Show Result";

        // ContinueGame applies the votes to the cities now and enables control; DisableControl is
        // then handed to a one-element coroutine as its callback.
        twitchVotes.ContinueGame();

        skipButton.interactable = false;
        continueButton.interactable = true;

        var coroutines = Enumerable.Repeat(default(Unit), 1);
        MonoBehaviourExtensions.StartCoroutine(this, coroutines, () => {
            gameController.DisableControl();
        });
    }

    private void ShowFaithResult() {
        resultsEnableList.ForEach(obj => obj.SetActive(true));
        resultsDisableList.ForEach(obj => obj.SetActive(false));
        showingResult = true;
        continueButtonText.text = "Continue Game";

        foreach (var gui in CityVotesGUIs) {
            gui.ShowResult();
        }
    }

    /// <summary>
    /// The row update runs only when a row showing this city is found.
    /// </summary>
    private void OnNewVote(TwitchUnity.VoteData data, City city) {
        CityVotesGUIs.AsEnumerable()
            .Find(gui => gui.city == city)
            .Do(gui => gui.DataChanged(data));

        var voteUIPrefab = data.yesVote ? yesVotePrefab : noVotePrefab;
        var area = data.yesVote ? yesVotesArea : noVotesArea;
        var voteUI = Instantiate(voteUIPrefab, area);
        var rect = voteUI.GetComponent<RectTransform>();

        var direction = Vector3.up * 150;
        var min = area.rect.min + rect.rect.size / 2;
        // The spawn range is inset by half the tag's size and, at the top, by the 150-unit rise,
        // so the tag stays inside the area along its whole path.
        var max = area.rect.max - rect.rect.size / 2 - (Vector2)direction;
        var spawnPosition = new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y));
        var goalPosition = spawnPosition + direction;
        var renderers = voteUI.GetComponentsInChildren<CanvasRenderer>();
        voteUI.transform.localPosition = spawnPosition;
        voteUI.GetComponentInChildren<Text>().text = data.displayName;

        MonoBehaviourExtensions.StartCoroutine(this, Behaviors.Unscaled.Behavior.Timer01(12)
                            .Iterate(x => x)
                            .Select(t01 => t01())
                            .TakeWhile(t => t < 1)
                            .Do(t => {
                                // 2·sin(πt), clamped to 1, fades the tag in over the first sixth,
                                // holds full opacity until five sixths, then fades it out before
                                // the tag is destroyed.
                                var alpha = Mathf.Clamp01(2 * Mathf.Sin(t * Mathf.PI));
                                foreach (var renderer in renderers) {
                                    renderer.SetAlpha(alpha);
                                }
                                voteUI.transform.localPosition = Vector3.Lerp(spawnPosition, goalPosition, t);
                            }), () => Destroy(voteUI));
    }

    private void OnJoin(City city, int viewerCount) {
        if (!twitchVotes.IsVoting) {
            return;
        }
        // GetVoteData adds a tally when the city had none, so the joined count is kept even for a
        // city that was not seeded at the start.
        var voteData = twitchVotes.GetVoteData(city);
        voteData.totalJoined = twitchCities.GetJoinedViewersCount(city);
        CityVotesGUIs.AsEnumerable()
            .Find(gui => gui.city == city)
            .Do(gui => gui.DataChanged(voteData));
    }

    private void Update() {
        timerWaitingText.text = WaitingText();

        // CeilToInt shows 1 while any fraction of a second remains; the number is hidden until the
        // first vote and after the poll ends.
        timerText.text = !twitchVotes.IsWaitingForFirstVote && twitchVotes.IsVoting
                       ? Mathf.CeilToInt(twitchVotes.VoteTimeLeft).ToString()
                       : string.Empty;

        // Fraction of the poll used: with 30 s in total and 18 s left, t01 is 0.4 and the fill
        // shows 0.6.
        var t01 = 1 - twitchVotes.VoteTimeLeft / twitchVotes.VoteTime;

        timerImage.fillAmount = 1 - t01;

        var l = timerImageColors.Length;
        // Lerp spreads t01 across the colors: 0.4 gives floor(1.19997) = 1, yellow by default. The
        // small subtraction keeps t01 = 1 at index 2 instead of 3.
        var colorIndex = Mathf.FloorToInt(Mathf.Lerp(0, l, (t01 - 0.00001f).ClampMin()));
        timerImage.color = l > 0 ? timerImageColors[Mathf.Clamp(colorIndex, 0, timerImageColors.Length - 1)]
                         : timerImage.color;

        // Left alignment keeps the changing number of dots from shifting the WAITING text while it
        // animates.
        timerWaitingText.alignment = twitchVotes.IsWaitingForFirstVote
                                   ? TextAnchor.UpperLeft
                                   : TextAnchor.UpperCenter;
    }
}
