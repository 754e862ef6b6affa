/*
 * Shows the Twitch chat-command help and a list of joinable cities. Each enable resets the text to
 * the General commands and starts a two-second timer. On each tick the text is refreshed if
 * Options.TwitchLightMessagesOn changed, and while the list is shown one TwitchHelpCity row is
 * kept per entry in twitchCities.joinableCities. The row count changes by spawning or destroying
 * rows at the end, with layouts rebuilt a frame later. Rows are destroyed on disable and a new
 * list is created on enable.
 */
using SmartLocalization;
using SmartLocalization.Editor;
using System;
using System.Collections.Generic;
using TwitchUnity;
using UnityEngine;
using UnityEngine.UI;

public class TwitchHelpMenu : MonoBehaviour
{
    [SerializeField]
    private TwitchJoinCities twitchCities;
    [SerializeField]
    private Text commandsText;
    [SerializeField]
    private GameObject commandParent;
    [SerializeField]
    private GameObject cityListParent;
    [SerializeField]
    private GameObject cityListContentParent;
    [SerializeField]
    private TwitchHelpCity cityPrefab;

    [SerializeField]
    private TransformFlipper cityListArrowFlip;
    [SerializeField]
    private TransformFlipper enabledArrowFlip;

    private CommandState currentState;
    Timer updateTimer;

    private List<TwitchHelpCity> cityList;

    private bool showingHelp = true;
    private bool showingCities = true;
    public bool IsShowingCities
    {
        get
        {
            // Cities count as visible only when the menu object is active and both the help panel
            // and the city list are toggled on.
            return gameObject.activeSelf && showingHelp && showingCities;
        }
    }

    public float GetCityListWidth
    {
        get
        {
            return ((RectTransform)cityListParent.transform).rect.width;
        }
    }

    private bool lightOn = true;
    void OnEnable()
    {
        SetState(CommandState.General);
        updateTimer = new Timer(2f);
        cityList = new List<TwitchHelpCity>();
    }

    void OnDisable()
    {
        foreach (var item in cityList)
        {
            Destroy(item.gameObject);
        }
    }

    private void Update()
    {
        // Unscaled time keeps the two-second refresh on real time even when Time.timeScale
        // changes.
        if (updateTimer.AddTime(Time.unscaledDeltaTime))
        {
            //Check if Options has changed
            if(lightOn != Options.TwitchLightMessagesOn)
            {
                lightOn = Options.TwitchLightMessagesOn;
                UpdateTextToState();
            }

            if (showingCities)
            {
                UpdateCityList();
            }
        }
    }

    /// <summary>
    /// With 5 cities and 3 rows, 2 rows are spawned; with 2 cities and 3 rows, the last row is
    /// destroyed. Every row is then rebound in order, so row i always shows cities[i].
    /// </summary>
    private void UpdateCityList()
    {
        List<City> cities = twitchCities.joinableCities;
        int currentLength = cities.Count;
        int listLength = cityList.Count;

        int difference = currentLength - listLength;
        bool updateListCount = difference != 0;

        while (difference > 0)
        {
            --difference;

            TwitchHelpCity newCity = PrefabHelper.Spawn<TwitchHelpCity>(cityPrefab.gameObject, cityListContentParent.transform);
            newCity.Init(twitchCities);
            cityList.Add(newCity);
        }

        while (difference < 0)
        {
            ++difference;

            int cityIndex = cityList.Count - 1;
            Destroy(cityList[cityIndex].gameObject);
            cityList.RemoveAt(cityIndex);
        }

        for (int i = 0; i < currentLength; i++)
        {
            cityList[i].Set(cities[i]);
        }

        // Only a change in row count triggers a rebuild, for both the list and its content.
        if (updateListCount)
        {
            StartCoroutine(UpdateLayoutDelayed((RectTransform)cityListParent.transform));
            StartCoroutine(UpdateLayoutDelayed((RectTransform)cityListContentParent.transform));
        }
    }

    [System.Serializable]
    public struct TransformFlipper
    {
        public Transform trans;
        public Vector3 standard;
        public Vector3 flipped;

        public bool isFlipped
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets trans's world rotation to one of the two stored Euler angles.
        /// </summary>
        public void SetFlip(bool flip)
        {
            isFlipped = flip;
            trans.rotation = Quaternion.Euler(isFlipped ? flipped : standard);
        }
    }
    public enum CommandState
    {
        General, //All the general commands to help players
        Vote, //When vote is happening show to show how to vote
    }

    public void Enable(bool enable)
    {
        gameObject.SetActive(enable);
    }

    public void SetState(CommandState state)
    {
        currentState = state;
        UpdateTextToState();
    }

    /// <summary>
    /// The extra General commands are appended only while lightOn; the Vote text ignores it.
    /// </summary>
    void UpdateTextToState()
    {
        switch (currentState)
        {
            case CommandState.General:
                commandsText.text = LocalizationUtility.GetTextValue("TWITCH_HELPMENU_COMMANDS_GENERAL");
                if (lightOn)
                {
                    commandsText.text += LocalizationUtility.GetTextValue("TWITCH_HELPMENU_COMMANDS_EXTRA");
                }
                break;
            case CommandState.Vote:
                commandsText.text = LocalizationUtility.GetTextValue("TWITCH_HELPMENU_COMMANDS_VOTE");
                break;
            default:
                break;
        }
    }

    public void ToggleEnabled()
    {
        ShowHelp(!showingHelp);
    }

    private void ShowHelp(bool show)
    {
        showingHelp = show;
        commandParent.SetActive(showingHelp);
        enabledArrowFlip.SetFlip(showingHelp);
    }

    /// <summary>
    /// Reopening the list refreshes rows at once instead of waiting for the next timer tick.
    /// </summary>
    public void ToggleShowCityList()
    {
        cityListParent.SetActive(showingCities = !showingCities);
        cityListArrowFlip.SetFlip(showingCities);
        if(showingCities)
        {
            UpdateCityList();
        }
    }
    /// <summary>
    /// Unity carries out Destroy at the end of the frame, so waiting one frame lets destroyed rows
    /// disappear before the layout is marked for rebuild.
    /// </summary>
    System.Collections.IEnumerator UpdateLayoutDelayed(RectTransform rectTransform)
    {
        yield return null;
        LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        yield break;
    }
}
