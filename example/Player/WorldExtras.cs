/*
 * Builds the world scene's Twitch voting parts and its developer-key handler. Build calls
 * BuildTwitch and then BuildVotesPanel, in that order. BuildTwitch creates a GameController whose
 * disable and enable events pause and resume the game speed. It adds TwitchVotes and
 * TwitchJoinCities to the object tagged TwitchAPI.TAG and hands the votes to the commandment
 * manager. BuildVotesPanel reads those components and the controller back from that same object.
 * The city-row, vote and help-city templates are made once and kept in static fields, so every
 * later build shares them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The world's Twitch parts (votes and joined cities on the TwitchAPI object, the votes' panel,
    /// the chat's help) and the developer keys (DebugControls).
    /// </summary>
    public static class WorldExtras
    {
        /// <summary>
        /// The templates stay null until the first BuildVotesPanel call, where each `??` assignment
        /// creates and stores its template. Being static, they outlive a single scene build.
        /// </summary>
        private static TwitchCityVotesGUI cityVotesPrefab;
        private static TwitchHelpCity helpCityPrefab;
        private static GameObject yesVotePrefab, noVotePrefab;

        public static void Build(Transform ui, Map map, global::World world, CameraController camera, CommandmentManager commandments, GameTimeSpeeds speeds)
        {
            // This order matters because BuildVotesPanel looks up TwitchJoinCities, TwitchAPI and
            // the wired gameController on the votes' object, and those exist only after
            // BuildTwitch.
            TwitchVotes votes = BuildTwitch(ui, commandments, speeds);
            BuildVotesPanel(ui, votes, commandments);

            DebugControls debug = Kit.Add<DebugControls>("DebugControls");
            Kit.Wire(debug, "map", map);
            Kit.Wire(debug, "world", world);
            Kit.Wire(debug, "camera", camera);
            // DebugControls takes its canvases as an array, and here it holds only the UI root's
            // object.
            Kit.Wire(debug, "canvases", new[] { ui.gameObject });
        }

        // The votes and the joined cities sit beside the TwitchAPI, which finds them there. While a
        // vote runs the player has no control: the game waits (its speed held at pause) until the
        // result is taken.
        private static TwitchVotes BuildTwitch(Transform ui, CommandmentManager commandments, GameTimeSpeeds speeds)
        {
            // The votes and the joined cities are added to this tagged object, beside its
            // TwitchAPI component, so GetComponent calls on the votes later reach all three.
            GameObject twitch = GameObject.FindWithTag(TwitchAPI.TAG);
            GameController control = Kit.Add<GameController>("GameController");
            // Fresh events replace any existing listeners, so these two listeners are the only
            // ones the controller holds.
            control.onDisableControl = new UnityEvent();
            // Each disable pushes one FULLPAUSE override and each enable pops one, so the calls
            // must pair up or the override stays on the stack.
            control.onDisableControl.AddListener(() => speeds.PushOverrideSpeed(GameTimeSpeeds.Index.FULLPAUSE));
            control.onEnableControl = new UnityEvent();
            control.onEnableControl.AddListener(speeds.PopOverrideSpeed);
            TwitchVotes votes = twitch.AddComponent<TwitchVotes>();
            Kit.Wire(votes, "gameController", control);
            Kit.Wire(votes, "gameTimeSpeeds", speeds);
            twitch.AddComponent<TwitchJoinCities>();
            // The commandment manager gets the same TwitchVotes instance the panel shows.
            Kit.Wire(commandments, "twitchVotes", votes);

            return votes;
        }

        // UI/TwitchVotes/Panel, shown while a vote runs: the commandment, the timer, a row per city
        // (its votes, then its faith), the viewers' votes as they come, Skip and Continue (first
        // "Show Result", then "Continue Game"). UI/TwitchHelp/Menu, shown while signed in: the
        // chat's commands and the cities to join.
        private static void BuildVotesPanel(Transform ui, TwitchVotes votes, CommandmentManager commandments)
        {
            GameObject go = Kit.UiObj("TwitchVotes", ui);
            TwitchVotesGUI gui = go.AddComponent<TwitchVotesGUI>();
            GameObject panel = Kit.UiObj("Panel", go.transform);
            Kit.Wire(gui, "twitchVotes", votes);
            Kit.Wire(gui, "twitchCities", votes.GetComponent<TwitchJoinCities>());
            gui.commandmentManager = commandments;
            // The controller is read back from the votes, so the GUI and the votes share the one
            // instance wired in BuildTwitch.
            gui.gameController = (GameController)EngineHost.Read(votes, "gameController");
            gui.commandmentText = Kit.Label("Commandment", panel.transform);
            gui.commandmentConditionImage = Kit.Image("Condition", panel.transform);
            gui.commandmentActionImage = Kit.Image("Action", panel.transform);
            gui.commandmentTargetImage = Kit.Image("Target", panel.transform);
            gui.timerWaitingText = Kit.Label("Waiting", panel.transform);
            gui.timerText = Kit.Label("Timer", panel.transform);
            gui.timerImage = Kit.Fill("TimerImage", panel.transform);
            gui.cityVotesGUIsParent = (RectTransform)Kit.UiObj("Cities", panel.transform).transform;
            // The first call builds the row template and stores it in the cache, and later calls
            // reuse it.
            gui.cityVotesGUIPrefab = cityVotesPrefab ?? (cityVotesPrefab = CityVotesPrefab());
            GameObject viewerVotes = Kit.UiObj("Votes", panel.transform);
            gui.yesVotesArea = (RectTransform)Kit.UiObj("Yes", viewerVotes.transform).transform;
            gui.noVotesArea = (RectTransform)Kit.UiObj("No", viewerVotes.transform).transform;
            gui.yesVotePrefab = yesVotePrefab ?? (yesVotePrefab = VotePrefab("YesVote"));
            gui.noVotePrefab = noVotePrefab ?? (noVotePrefab = VotePrefab("NoVote"));
            // The title shows "Result" and starts as part of the panel. The results list below
            // turns it on once the result is shown.
            GameObject resultTitle = Kit.Label("Result", panel.transform, "Result").gameObject;
            Kit.Wire(gui, "skipButton", Kit.Button("Skip", panel.transform, "Skip", gui.OnSkipButtonPressed));
            // The button starts with the text "Show Result". Its Text child is wired next so the
            // GUI can relabel it.
            Button continueButton = Kit.Button("Continue", panel.transform, "Show Result");
            Kit.Wire(gui, "continueButton", continueButton);
            Kit.Wire(gui, "continueButtonText", continueButton.GetComponentInChildren<Text>());
            Kit.Wire(gui, "skipConfirmDialog", MenuScenes.Dialog("SkipConfirm", panel.transform));
            // Enabling the panel is left to the GUI through this list. The panel itself is
            // deactivated once the build ends.
            gui.enableList = new List<GameObject> { panel };
            gui.resultsEnableList = new List<GameObject> { resultTitle };
            // When results show, the viewers' incoming votes are hidden so the result takes their
            // place.
            gui.resultsDisableList = new List<GameObject> { viewerVotes };
            panel.SetActive(false);

            GameObject help = Kit.UiObj("TwitchHelp", ui);
            TwitchHelpManager manager = help.AddComponent<TwitchHelpManager>();
            GameObject menuObject = Kit.UiObj("Menu", help.transform);
            TwitchHelpMenu menu = menuObject.AddComponent<TwitchHelpMenu>();
            // TwitchAPI is reached through the votes, because BuildTwitch put both on the same
            // tagged object.
            Kit.Wire(manager, "twitchAPI", votes.GetComponent<TwitchAPI>());
            Kit.Wire(manager, "twitchHelpMenu", menu);
            Kit.Wire(menu, "twitchCities", votes.GetComponent<TwitchJoinCities>());
            GameObject commands = Kit.UiObj("Commands", menuObject.transform);
            Kit.Wire(menu, "commandParent", commands);
            Kit.Wire(menu, "commandsText", Kit.Label("Text", commands.transform));
            GameObject cities = Kit.UiObj("Cities", menuObject.transform);
            Kit.Wire(menu, "cityListParent", cities);
            Kit.Wire(menu, "cityListContentParent", Kit.UiObj("List", cities.transform));
            Kit.Wire(menu, "cityPrefab", helpCityPrefab ?? (helpCityPrefab = HelpCityPrefab()));
            // Each toggle button's own transform becomes the arrow that the menu flips, so the
            // button turns as its part opens or closes.
            Kit.Wire(menu, "enabledArrowFlip", Flipper(Kit.Button("ToggleHelp", menuObject.transform, "Help", menu.ToggleEnabled).transform));
            Kit.Wire(menu, "cityListArrowFlip", Flipper(Kit.Button("ToggleCities", menuObject.transform, "Cities", menu.ToggleShowCityList).transform));
            // The menu starts hidden, and the help manager decides when it shows.
            menuObject.SetActive(false);
            // The votes GUI gets the help menu as well, linking the two panels.
            Kit.Wire(gui, "helpMenu", menu);
        }

        // An arrow that points down while its part is open and up while it is closed.
        private static TwitchHelpMenu.TransformFlipper Flipper(Transform arrow)
        {
            // The standard rotation is none, while flipped is a half turn about Z. The same arrow
            // therefore reads reversed between the two states.
            return new TwitchHelpMenu.TransformFlipper { trans = arrow, standard = Vector3.zero, flipped = new Vector3(0f, 0f, 180f) };
        }

        // A city's row in the votes' panel: its votes while the vote runs, then its faith before and after.
        private static TwitchCityVotesGUI CityVotesPrefab()
        {
            // The row is built without a parent, so it is a standalone template that the GUI
            // copies under Cities.
            return EngineHost.BuildAsset(() =>
            {
                GameObject go = Kit.UiObj("CityVotes", null);
                TwitchCityVotesGUI row = go.AddComponent<TwitchCityVotesGUI>();
                row.backgroundImage = go.AddComponent<Image>();
                row.cityImage = Kit.Image("Symbol", go.transform);
                row.cityNameText = Kit.Label("Name", go.transform);
                row.viewerCountText = Kit.Label("Viewers", go.transform);
                row.votingParent = Kit.UiObj("Voting", go.transform);
                row.yesBarImage = Kit.Image("YesBar", row.votingParent.transform);
                row.noBarImage = Kit.Image("NoBar", row.votingParent.transform);
                row.yesCountText = Kit.Label("Yes", row.votingParent.transform);
                row.noCountText = Kit.Label("No", row.votingParent.transform);
                row.participationText = Kit.Label("Participation", row.votingParent.transform);
                row.resultParent = Kit.UiObj("Result", go.transform);
                row.previousFaithIcon = Kit.Image("PreviousFaith", row.resultParent.transform);
                row.previousFaithMeter = Kit.Fill("PreviousFaithMeter", row.resultParent.transform);
                row.currentFaithIcon = Kit.Image("Faith", row.resultParent.transform);
                row.currentFaithMeter = Kit.Fill("FaithMeter", row.resultParent.transform);
                // AutoWire runs after every child has been added, so it sees the complete row.
                Kit.AutoWire(go);
                return row;
            });
        }

        // A viewer's vote rising over its side of the panel, with the viewer's name.
        private static GameObject VotePrefab(string name)
        {
            return EngineHost.BuildAsset(() =>
            {
                // Only the name differs between the yes and no templates. Each holds just a Name
                // label for the viewer.
                GameObject go = Kit.UiObj(name, null);
                Kit.Label("Name", go.transform);
                return go;
            });
        }

        // A city in the help's list: its name and how many viewers joined it.
        private static TwitchHelpCity HelpCityPrefab()
        {
            return EngineHost.BuildAsset(() =>
            {
                // Like the others, this template has no parent. The menu places copies under the
                // Cities list's List object.
                GameObject go = Kit.UiObj("City", null);
                TwitchHelpCity city = go.AddComponent<TwitchHelpCity>();
                Kit.Wire(city, "nameText", Kit.Label("Name", go.transform));
                Kit.Wire(city, "viewerCountText", Kit.Label("Viewers", go.transform));
                return city;
            });
        }
    }
}
