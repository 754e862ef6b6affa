/*
 * Builds the contents of the startup, menu, loading and end-screen scenes in code: each public
 * Build method creates objects through Kit, adds the game's components and wires their fields by
 * name. The Startup object and the options page share one lazily created audio mixer and the same
 * three volume parameter names, so their volume settings reach the same mixer. BuildMenu wires the
 * menu's first four pages and then hands off to MenuExtras, which reads that array back and
 * appends its own pages, so it must run after the pages are wired. The options page's small
 * control builders each add a listener that marks the page dirty on any change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using ComboBox = UI.ComboBox;

namespace Player
{
    /// <summary>
    /// The scenes around the world: the first scene, the menu, the loading screen and the end
    /// screen. Pages and controls have short names, for paths such as Menu/Main/NewGame.
    /// </summary>
    public static class MenuScenes
    {
        /// <summary>
        /// Exposed parameter names on the mixer, given to both Startup and OptionsBehavior; both
        /// must use the same three names for a volume change to reach the mixer.
        /// </summary>
        private const string MasterVolume = "MasterVolume", MusicVolume = "MusicVolume", EffectsVolume = "EffectsVolume";

        /// <summary>
        /// Backing field for Mixer; null until the first scene or options page asks for it.
        /// </summary>
        private static AudioMixer mixer;

        /// <summary>The game's audio mixer asset, shared by the first scene and the options page.</summary>
        private static AudioMixer Mixer
        {
            // Created once on first access and kept afterwards, so every later caller gets the
            // same instance.
            get { return mixer ?? (mixer = new AudioMixer { name = "Mixer" }); }
        }

        /// <summary>Scene 0: the Startup object with the prefabs it instantiates; onDone goes on to the menu.</summary>
        public static void BuildStartup()
        {
            // The startup object gets the mixer and its parameter names so it can apply the
            // volumes before the menu loads.
            Startup startup = Kit.Add<Startup>("Startup");
            Kit.Wire(startup, "mixer", Mixer);
            Kit.Wire(startup, "masterVolumeName", MasterVolume);
            Kit.Wire(startup, "musicVolumeName", MusicVolume);
            Kit.Wire(startup, "effectsVolumeName", EffectsVolume);
            // Built as an asset rather than placed in the scene, so Startup instantiates it from
            // the prefabs list along with the log.
            GameObject sounds = EngineHost.BuildAsset(() =>
            {
                GameObject prefab = Kit.Obj("GlobalSFXStore");
                GlobalSFXStore store = prefab.AddComponent<GlobalSFXStore>();
                // The sound store and its UI variant are the loaded SFXStore and SFXStoreUI
                // assets.
                Kit.Wire(store, "store", Assets.Get<SFXStore>());
                Kit.Wire(store, "storeUI", Assets.Get<SFXStoreUI>());
                prefab.AddComponent<SFXPlayer>();
                return prefab;
            });
            // The log's backend collects every message from the start on.
            GameObject log = EngineHost.BuildAsset(() =>
            {
                GameObject prefab = Kit.Obj("Log");
                // Tagged with the log's own tag so that code looking for the log by tag can find
                // the instantiated copy.
                prefab.tag = Log.TAG;
                prefab.AddComponent<Log>();
                return prefab;
            });
            // Startup instantiates these two prefabs; the order is sounds first, then the log.
            Kit.Wire(startup, "prefabs", new[] { sounds, log });
            UnityEvent onDone = new UnityEvent();
            // When startup has finished, this listener switches to the menu scene.
            onDone.AddListener(GameInitializer.SwitchMenu);
            Kit.Wire(startup, "onDone", onDone);
        }

        /// <summary>
        /// Scene 1: the menu, a stack of pages found by name: Main, CustomGame, Options and
        /// Graveyard. Back buttons pop the page.
        /// </summary>
        public static void BuildMenu()
        {
            Canvas canvas = Kit.Canvas("Menu");
            canvas.gameObject.AddComponent<CanvasScaler>();
            // Kept in a local because the options page's UI scale slider calls its UpdateScale on
            // every change.
            CanvasScale scale = canvas.gameObject.AddComponent<CanvasScale>();
            // First, so that it sets the pages up before any page's own components wake.
            Menu menu = canvas.gameObject.AddComponent<Menu>();
            // Shared by the New game button and the custom game page, whose Start button also ends
            // in StartNewGame.
            NewGameBehaviour newGame = canvas.gameObject.AddComponent<NewGameBehaviour>();

            GameObject main = Kit.UiObj("Main", canvas.transform);
            Kit.Button("NewGame", main.transform, "New game", newGame.StartNewGame);
            Kit.Button("CustomGame", main.transform, "Custom game", () => menu.PushPage("CustomGame"));
            // The button also carries a ContinueBehavior component besides its click listener.
            Kit.Button("Continue", main.transform, "Continue", Continue).gameObject.AddComponent<ContinueBehavior>();
            Kit.Button("Options", main.transform, "Options", () => menu.PushPage("Options"));
            Kit.Button("Graveyard", main.transform, "Graveyard", () => menu.PushPage("Graveyard"));

            // The page order here is Main, CustomGame, Options, Graveyard; MenuExtras later
            // appends Changelog and BugReport to this same array.
            Kit.Wire(menu, "pages", new[]
            {
                main,
                BuildCustomGame(canvas.transform, menu, newGame),
                BuildOptions(canvas.transform, menu.PopPage, scale),
                BuildGraveyard(canvas.transform, menu)
            });
            // Must come after the pages are wired: it reads the pages array back and writes a
            // longer one, so running it first would leave its pages overwritten.
            MenuExtras.Build(canvas.transform, menu);
        }

        /// <summary>Loads the newest save that this version can read.</summary>
        private static void Continue()
        {
            // Takes the first header in GetAll's order whose support check returns Supported;
            // headers this version cannot read are passed over.
            SaveData.Header newest = SaveFile.Get().GetAll().Find(header => SaveData.Support(header) == SaveData.SupportResult.Supported);
            // Switches to loading the chosen save by its full path.
            GameInitializer.SwitchLoadGame(newest.fullPath);
        }

        // The custom game page: difficulty presets, and the sliders behind them (Advanced).
        private static GameObject BuildCustomGame(Transform parent, Menu menu, NewGameBehaviour newGame)
        {
            GameObject page = Kit.UiObj("CustomGame", parent);
            Kit.Label("Title", page.transform, "Custom game");
            CustomGameMenu custom = page.AddComponent<CustomGameMenu>();
            // The page reads and writes the shared CustomGameValues asset, which the new game then
            // uses.
            Kit.Wire(custom, "gameValues", Assets.Get<CustomGameValues>());
            Kit.Wire(custom, "newGameBehaviour", newGame);

            GameObject sliders = Kit.UiObj("Sliders", page.transform);
            // Each row pairs the CustomGameMenu field that receives the slider with the slider's
            // object name, for example antelopeSetting and Antelope.
            string[,] settings =
            {
                { "antelopeSetting", "Antelope" }, { "ostrichSetting", "Ostrich" }, { "hyenaSetting", "Hyena" },
                { "lionSetting", "Lion" }, { "hippoSetting", "Hippo" }, { "metalSetting", "Metal" }, { "goldSetting", "Gold" },
                { "gemsSetting", "Gems" }, { "obsidianSetting", "Obsidian" }, { "berrysSetting", "Berries" },
                { "terrainSetting", "Terrain" }, { "numIslandSetting", "Islands" }, { "islandSizeSetting", "IslandSize" }
            };
            for (int i = 0; i < settings.GetLength(0); i++)
            {
                // The island count is the one setting with its own range.
                bool islands = settings[i, 0] == "numIslandSetting";
                // Islands get a range of 1 to 3; every other setting 0 to 10, for example Gold or
                // Terrain, both snapped to whole numbers.
                Slider slider = WholeSlider(settings[i, 1], sliders.transform, islands ? 1 : 0, islands ? 3 : 10);
                // The text that ValueChanged writes the setting's level into.
                Kit.Label("Value", slider.transform);
                // The slider is declared inside the loop body, so each lambda gets its own slider;
                // the new value is ignored and ValueChanged reads it from the slider passed in.
                slider.onValueChanged.AddListener(value => custom.ValueChanged(slider));
                // The slider goes into the field named in the row's first column.
                Kit.Wire(custom, settings[i, 0], slider);
            }

            // The standard values that the presets and sliders start from: one animal asset per
            // species, then the map, berry bush, water and island values.
            Kit.Wire(custom, "antelopeValuesStandard", Assets.Animal("Antelope"));
            Kit.Wire(custom, "ostrichValuesStandard", Assets.Animal("Ostrich"));
            Kit.Wire(custom, "hyenaValuesStandard", Assets.Animal("Hyena"));
            Kit.Wire(custom, "lionValuesStandard", Assets.Animal("Lion"));
            Kit.Wire(custom, "hippoValuesStandard", Assets.Animal("Hippo"));
            Kit.Wire(custom, "mapValuesStandard", Assets.Get<MapValues>());
            Kit.Wire(custom, "berryBushvaluesStandard", Assets.Get<BerryBushValues>());
            Kit.Wire(custom, "waterValuesStandard", Assets.Get<WaterValues>());
            Kit.Wire(custom, "islandValuesStandard", Assets.Get<IslandValues>());
            // Both presets come from MenuPrefabs, which creates each once and reuses it.
            Kit.Wire(custom, "standardSettings", MenuPrefabs.Standard);
            Kit.Wire(custom, "easyHardSettingsAll", MenuPrefabs.EasyHard);

            // Difficulty 0 is the overall one, 1 animals, 2 resources, 3 the island.
            GameObject difficulty = Kit.UiObj("Difficulty", page.transform);
            string[] rows = { "Overall", "Animals", "Resources", "Island" };
            // One level text per row, four in all.
            Text[] levels = new Text[rows.Length];
            // Only three explanation texts: the Overall row has none, so row i stores its text at
            // i - 1, for example Resources (i = 2) at index 1.
            Text[] explanations = new Text[rows.Length - 1];
            for (int i = 0; i < rows.Length; i++)
            {
                // A fresh copy per pass, because a for loop's variable is a single variable shared
                // by every lambda; without the copy each button would pass 4, the value after the
                // loop.
                int id = i;
                GameObject row = Kit.UiObj(rows[i], difficulty.transform);
                levels[i] = Kit.Label("Value", row.transform);
                if (i > 0)
                {
                    explanations[i - 1] = Kit.Label("Explain", row.transform);
                }
                // Easier and Harder pass the row's index, 0 for Overall up to 3 for Island.
                Kit.Button("Easier", row.transform, "Easier", () => custom.DifficultyDecreased(id));
                Kit.Button("Harder", row.transform, "Harder", () => custom.DifficultyIncreased(id));
            }
            Kit.Wire(custom, "difficultySettingTexts", levels);
            Kit.Wire(custom, "difficultySettingExplainTexts", explanations);
            // The sliders and the difficulty rows are handed over as groups so the page can switch
            // between them with the Advanced button.
            Kit.Wire(custom, "sliderGroup", sliders);
            Kit.Wire(custom, "difficultyGroup", difficulty);

            Kit.Wire(custom, "advancedSettingsButton", Kit.Button("Advanced", page.transform, "Advanced settings", custom.ToggleAdvancedSettings));
            Kit.Button("Standard", page.transform, "Standard", custom.SetStandardValues);
            Kit.Button("Random", page.transform, "Random", custom.SetRandomValues);
            Button start = Kit.Button("Start", page.transform, "Start", custom.CalculateValues);
            // Added after CalculateValues, so the values are worked out before the new game
            // starts.
            start.onClick.AddListener(newGame.StartNewGame);
            Kit.Button("Back", page.transform, "Back", menu.PopPage);
            return page;
        }

        // The options page: every change marks it dirty; Apply saves through Options, Reset puts the defaults back.
        internal static GameObject BuildOptions(Transform parent, UnityAction back, CanvasScale scale, GameObject creationHelper = null)
        {
            // Also called with a back action, a scale and a creation helper from outside the menu,
            // which is why these come in as parameters.
            GameObject page = Kit.UiObj("Options", parent);
            Kit.Label("Title", page.transform, "Options");
            OptionsBehavior options = page.AddComponent<OptionsBehavior>();
            // Every control below gets this action, so any change marks the page as having unsaved
            // changes.
            UnityAction dirty = options.SetDirty;

            Transform graphics = Kit.UiObj("Graphics", page.transform).transform;
            // Six quality levels, from Very low to Ultra, in that order.
            Kit.Wire(options, "qualityGO", Combo("Quality", graphics, new[] { "Very low", "Low", "Medium", "High", "Very high", "Ultra" }, dirty));
            // Each resolution Unity reports is listed as width x height, for example 1920 x 1080;
            // Combo turns the lazy sequence into a list once, at build time.
            Kit.Wire(options, "resolutionGO", Combo("Resolution", graphics, Screen.resolutions.Select(r => r.width + " x " + r.height), dirty));
            Kit.Wire(options, "fullscreenGO", Check("Fullscreen", graphics, "Full screen", dirty));
            Kit.Wire(options, "vsyncGO", Check("VSync", graphics, "Vertical sync", dirty));
            Kit.Wire(options, "antialiasGO", Check("Antialias", graphics, "Antialiasing", dirty));
            // The dialog that asks the player to confirm a new resolution.
            Kit.Wire(options, "confirmResolutionDialog", Dialog("ConfirmResolution", page.transform));

            Transform gameplay = Kit.UiObj("Gameplay", page.transform).transform;
            // The languages that SmartLocalization supports, listed by their English names.
            Kit.Wire(options, "languageGO", Combo("Language", gameplay,
                SmartLocalization.LanguageManager.Instance.GetSupportedLanguages().Select(l => l.englishName), dirty));
            Kit.Wire(options, "tooltipsGO", Check("Tooltips", gameplay, "Tooltips", dirty));
            Kit.Wire(options, "tutorialGO", Check("Tutorial", gameplay, "Tutorial", dirty));
            Kit.Wire(options, "playintroGO", Check("PlayIntro", gameplay, "Play intro", dirty));
            Kit.Wire(options, "invertedMouseDragGO", Check("InvertedMouseDrag", gameplay, "Inverted mouse drag", dirty));
            Kit.Wire(options, "symbolSubtitlesGO", Check("SymbolSubtitles", gameplay, "Symbol subtitles", dirty));
            // The checkbox that switches the commandment creation helper on or off.
            Kit.Wire(options, "creationHelperGO", Check("CreationHelper", gameplay, "Commandment creation helper", dirty));
            // The helper itself stands in the world, whose page is given it; the menu's page holds a stand-in for it.
            Kit.Wire(options, "creationHelper", creationHelper ?? Kit.UiObj("CreationHelperPreview", page.transform));
            Kit.Wire(options, "cmdTabletTooltipGO", Check("CommandTabletTooltip", gameplay, "Command tablet tooltip", dirty));
            Kit.Wire(options, "terrainTooltipGO", Check("TerrainTooltip", gameplay, "Terrain tooltip", dirty));
            Kit.Wire(options, "mouseDragSpeedGO", Setting("MouseDragSpeed", gameplay, dirty));
            Kit.Wire(options, "zoomSpeedGO", Setting("ZoomSpeed", gameplay, dirty));
            Slider uiScale = Setting("UIScale", gameplay, dirty);
            // Besides marking the page dirty, the UI scale slider rescales the canvas at once
            // through CanvasScale.
            uiScale.onValueChanged.AddListener(scale.UpdateScale);
            Kit.Wire(options, "uiScaleGO", uiScale);
            Kit.Wire(options, "keyboardGO", Combo("Keyboard", gameplay, new[] { "QWERTY", "AZERTY", "Dvorak" }, dirty));
            Kit.Wire(options, "bulletinCityGO", Check("CityBulletin", gameplay, "City messages", dirty));
            Kit.Wire(options, "bulletinFollowerGO", Check("FollowerBulletin", gameplay, "Follower messages", dirty));
            Kit.Wire(options, "bulletinNatureGO", Check("NatureBulletin", gameplay, "Nature messages", dirty));
            Kit.Wire(options, "bulletinCommandmentGO", Check("CommandmentBulletin", gameplay, "Commandment messages", dirty));
            Kit.Wire(options, "bulletinProjectGO", Check("ProjectBulletin", gameplay, "Project messages", dirty));

            // The volume sliders are heard at once; leaving the page unsaved puts the mixer back.
            Transform sound = Kit.UiObj("Sound", page.transform).transform;
            // The same mixer and parameter names that Startup received.
            Kit.Wire(options, "mixer", Mixer);
            Kit.Wire(options, "masterVolumeName", MasterVolume);
            Kit.Wire(options, "musicVolumeName", MusicVolume);
            Kit.Wire(options, "effectsVolumeName", EffectsVolume);
            Slider master = Setting("Master", sound, dirty);
            // Each volume slider writes its value straight into the options' field as well as
            // marking the page dirty.
            master.onValueChanged.AddListener(value => options.soundMaster = value);
            Kit.Wire(options, "soundMasterGO", master);
            Slider music = Setting("Music", sound, dirty);
            music.onValueChanged.AddListener(value => options.soundMusic = value);
            Kit.Wire(options, "soundMusicGO", music);
            Slider effects = Setting("Effects", sound, dirty);
            effects.onValueChanged.AddListener(value => options.soundEffects = value);
            Kit.Wire(options, "soundEffectsGO", effects);

            Transform twitch = Kit.UiObj("Twitch", page.transform).transform;
            // Poll duration and subscriber vote weight are typed in as text fields; the other
            // Twitch settings are checkboxes.
            Kit.Wire(options, "pollDuration", Field("PollDuration", twitch, dirty));
            Kit.Wire(options, "subVote", Check("SubVote", twitch, "Subscriber votes weigh more", dirty));
            Kit.Wire(options, "subVoteWeight", Field("SubVoteWeight", twitch, dirty));
            Kit.Wire(options, "voteMessages", Check("VoteMessages", twitch, "Vote messages", dirty));
            Kit.Wire(options, "heavyMessages", Check("HeavyMessages", twitch, "Heavy messages", dirty));
            Kit.Wire(options, "lightMessages", Check("LightMessages", twitch, "Light messages", dirty));

            // The page takes an array of apply buttons; the menu's page has just one.
            Kit.Wire(options, "applyButtons", new[] { Kit.Button("Apply", page.transform, "Apply", options.Save) });
            Kit.Button("Reset", page.transform, "Reset to default", options.ResetToDefault);
            // Pops the page in the menu, or runs whatever back action the caller gave.
            Kit.Button("Back", page.transform, "Back", back);
            return page;
        }

        // The graveyard page: one entry per chronicle file, each to open (end screen), rename or delete.
        private static GameObject BuildGraveyard(Transform parent, Menu menu)
        {
            GameObject page = Kit.UiObj("Graveyard", parent);
            Kit.Label("Title", page.transform, "Graveyard");
            GraveyardMenu graveyard = page.AddComponent<GraveyardMenu>();
            // Each chronicle entry is instantiated from this prefab under the List object.
            graveyard.buttonPrefab = MenuPrefabs.GraveyardButton();
            graveyard.buttonsParent = Kit.UiObj("List", page.transform).transform;
            // A background behind the dialog window, hidden until a dialog is shown.
            graveyard.dialogWindowBackground = Kit.Image("DialogBackground", page.transform).gameObject;
            graveyard.dialogWindowBackground.SetActive(false);
            graveyard.dialogWindow = Dialog("Dialog", page.transform);
            // Only created here; no click listener is added to it in this method.
            graveyard.deleteAll = Kit.Button("DeleteAll", page.transform, "Delete all");
            Kit.Button("Back", page.transform, "Back", menu.PopPage);
            return page;
        }

        /// <summary>Scene 5: the loading screen, with the bars and texts the loading steps report to.</summary>
        public static void BuildLoading()
        {
            // The loading screen gets two bars, an overall one and one for the current step, each
            // with a text.
            Canvas canvas = Kit.Canvas("Loading");
            LoadingScreen screen = canvas.gameObject.AddComponent<LoadingScreen>();
            Kit.Wire(screen, "progressBar", Bar("Progress", canvas.transform));
            Kit.Wire(screen, "subProgressBar", Bar("SubProgress", canvas.transform));
            Kit.Wire(screen, "progressText", Kit.Label("ProgressText", canvas.transform));
            Kit.Wire(screen, "subProgressText", Kit.Label("SubProgressText", canvas.transform));
        }

        /// <summary>
        /// A progress bar whose fill image is wired under the name fill.
        /// </summary>
        private static ProgressBar Bar(string name, Transform parent)
        {
            GameObject go = Kit.UiObj(name, parent);
            ProgressBar bar = go.AddComponent<ProgressBar>();
            // Kit.Fill builds the child that shows the progress.
            Kit.Wire(bar, "fill", Kit.Fill("Fill", go.transform));
            return bar;
        }

        /// <summary>
        /// Scene 4: the end screen of a chronicle: its story (Title, Story), the chronicle's time
        /// spiral (ShowChronicle / HideChronicle) and Exit, which fades out and goes on.
        /// </summary>
        public static void BuildEndScreen()
        {
            // The MainCamera tag lets Unity's Camera.main find this camera.
            Camera camera = Kit.Add<Camera>("Camera");
            camera.tag = "MainCamera";
            // Two camera poses: the story view at (0, 2, -10), and the spiral view further up and
            // back at (0, 6, -14), pitched 20 degrees down.
            Transform historyView = Kit.Obj("HistoryView").transform;
            historyView.position = new Vector3(0f, 2f, -10f);
            Transform spiralView = Kit.Obj("SpiralView").transform;
            spiralView.position = new Vector3(0f, 6f, -14f);
            spiralView.rotation = Quaternion.Euler(20f, 0f, 0f);
            // The spiral gets its chunk prefab and the camera; it stays inactive until the
            // chronicle is shown.
            SpiralChunks spiral = Kit.Add<SpiralChunks>("Spiral");
            Kit.Wire(spiral, "chunkPrefab", MenuPrefabs.SpiralChunk());
            Kit.Wire(spiral, "camera", camera);
            spiral.gameObject.SetActive(false);

            Canvas canvas = Kit.Canvas("EndScreen");
            EndScreen end = canvas.gameObject.AddComponent<EndScreen>();
            ScreenFade fade = canvas.gameObject.AddComponent<ScreenFade>();
            // Fades at speed 2, independent of Time.timeScale so it runs even when time is paused,
            // and fades in as the scene starts.
            fade.speed = 2f;
            fade.ignoreTimeScale = true;
            fade.onStart = ValueFade.StartAction.FadeIn;

            ChroniclerAnimator chronicler = Kit.Add<ChroniclerAnimator>("Chronicler", canvas.transform);
            Kit.Wire(chronicler, "animator", chronicler.gameObject.AddComponent<Animator>());
            // The animator's trigger or state names for salute, salute complete, talk and exit.
            Kit.Wire(chronicler, "saluteString", "Salute");
            Kit.Wire(chronicler, "saluteCompleteString", "SaluteComplete");
            Kit.Wire(chronicler, "talkString", "Talk");
            Kit.Wire(chronicler, "exitString", "Exit");

            // Sentence lists whose empty entries MenuPrefabs fills with placeholders.
            end.storyBuilderData = MenuPrefabs.StorySentences();
            end.storyBuilderSettings = Assets.Get<StoryBuilderSettings>();
            end.chronicler = chronicler;
            end.saveName = Kit.Label("SaveName", canvas.transform);
            end.titleText = Kit.Label("Title", canvas.transform);
            end.bodyText = Kit.Label("Story", canvas.transform);
            end.exitButton = Kit.Button("Exit", canvas.transform, "Exit");
            end.showSpiralButton = Kit.Button("ShowChronicle", canvas.transform, "Chronicle");
            end.hideSpiralButton = Kit.Button("HideChronicle", canvas.transform, "Story");
            // Only the Chronicle button shows at first; Story appears once the spiral is shown.
            end.hideSpiralButton.gameObject.SetActive(false);
            end.screenFade = fade;
            end.camera = camera;
            end.cameraHistoryTransform = historyView;
            end.cameraSpiralTransform = spiralView;
            // Built hidden; the end screen shows it when the player opens the chronicle.
            end.chroniclerScreen = BuildChronicle(canvas.transform, chronicler, spiral);

            // The tooltips of the chronicle's filters show here.
            GameObject tooltip = Kit.UiObj("Tooltip", canvas.transform);
            // Tagged so the tooltip graphic can be found by tag; it needs a CanvasGroup and uses
            // its own RectTransform.
            tooltip.tag = "TooltipGraphic";
            tooltip.AddComponent<CanvasGroup>();
            TooltipGraphic graphic = tooltip.AddComponent<TooltipGraphic>();
            Kit.Wire(graphic, "label", Kit.Label("Text", tooltip.transform));
            Kit.Wire(graphic, "rectTrans", tooltip.transform);
        }

        // The chronicle: a button per history event along the spiral, the selected one's overview
        // and the chronicler's words, the scrollbar, and a filter toggle per event icon.
        private static EndScreenChroniclerScreen BuildChronicle(Transform parent, ChroniclerAnimator chronicler, SpiralChunks spiral)
        {
            GameObject go = Kit.UiObj("Chronicle", parent);
            EndScreenChroniclerScreen screen = go.AddComponent<EndScreenChroniclerScreen>();
            screen.chronicler = chronicler;
            screen.spiral = spiral;
            // The same icons object goes to the overview below, so both show the same sprite for
            // an event type.
            screen.historyEventIcons = MenuPrefabs.HistoryEventIcons();
            screen.scrollbar = Kit.UiObj("Scrollbar", go.transform).AddComponent<ScrollbarCustom>();

            GameObject overview = Kit.UiObj("Overview", go.transform);
            overview.AddComponent<CanvasGroup>();
            HistoryEventOverview eventOverview = overview.AddComponent<HistoryEventOverview>();
            // The overview is faded through its CanvasGroup by this controller.
            Kit.Wire(eventOverview, "canvasGroup", overview.AddComponent<CanvasGroupController>());
            Kit.Wire(eventOverview, "historyEventIcons", screen.historyEventIcons);
            Kit.Wire(eventOverview, "icon", Kit.Image("Icon", overview.transform));
            Kit.Wire(eventOverview, "title", Kit.Label("Title", overview.transform));
            // Date label format, filled with the event's cycle and period.
            Kit.Wire(eventOverview, "date", Kit.Label("Date", overview.transform, "Cycle {0}, period {1}"));
            screen.historyEventOverview = eventOverview;

            GameObject speech = Kit.UiObj("Speech", go.transform);
            speech.AddComponent<CanvasGroup>();
            // The chronicler's speech bubble fades through a CanvasGroupController like the
            // overview.
            screen.chroniclerSpeechBubble = speech.AddComponent<CanvasGroupController>();
            screen.chroniclerSpeechText = Kit.Label("Text", speech.transform);

            // One button per history event is instantiated from this prefab under Events.
            screen.historyEventButtonPrefab = MenuPrefabs.HistoryEventButton();
            screen.historyEventButtonsParent = Kit.UiObj("Events", go.transform).transform;

            GameObject filters = Kit.UiObj("Filters", go.transform);
            // The All toggle starts on; the per-icon toggles are instantiated from the prefab into
            // the same Filters object.
            screen.filterAllToggle = Kit.Toggle("All", filters.transform, "All", true);
            screen.filterTogglesPrefab = MenuPrefabs.FilterToggle();
            screen.filterTogglesParent = filters.transform;
            // Hidden until the end screen shows it.
            go.SetActive(false);
            return screen;
        }

        // A control's change marks the options page dirty, as each control's event is wired.

        private static Toggle Check(string name, Transform parent, string caption, UnityAction dirty)
        {
            Toggle toggle = Kit.Toggle(name, parent, caption);
            // The new value is ignored; only the fact of a change matters.
            toggle.onValueChanged.AddListener(value => dirty());
            return toggle;
        }

        private static Slider Setting(string name, Transform parent, UnityAction dirty)
        {
            // The options page sets each slider's range when it loads.
            Slider slider = Kit.Slider(name, parent, 0f, 1f);
            // The value is ignored, as with checkboxes.
            slider.onValueChanged.AddListener(value => dirty());
            return slider;
        }

        private static InputField Field(string name, Transform parent, UnityAction dirty)
        {
            InputField field = Kit.Input(name, parent);
            // Fires on each edit of the text, so typing marks the page dirty character by
            // character.
            field.onValueChanged.AddListener(value => dirty());
            return field;
        }

        private static Slider WholeSlider(string name, Transform parent, float min, float max)
        {
            Slider slider = Kit.Slider(name, parent, min, max);
            // Sets Unity's Slider field behind wholeNumbers, so the slider only takes whole values
            // within its range.
            Kit.Wire(slider, "m_WholeNumbers", true);
            return slider;
        }

        // A combo box: clicking it opens its list (Name/List/Option 0, Option 1, ...); clicking an
        // option picks it. The label shows the picked item.
        private static ComboBox Combo(string name, Transform parent, IEnumerable<string> items, UnityAction dirty)
        {
            GameObject go = Kit.UiObj(name, parent);
            ComboBox combo = go.AddComponent<ComboBox>();
            combo.label = Kit.Label("Label", go.transform);
            // The list provider holds the combo box's items; the ComboBox reads them through
            // listProvider.
            global::UI.ListProvider provider = go.AddComponent<global::UI.ListProvider>();
            // ToList evaluates the sequence now, so later changes to its source do not alter the
            // items.
            Kit.Wire(provider, "items", items.ToList());
            combo.listProvider = provider;
            combo.graphic = Kit.Image("List", go.transform);
            // The picked index is ignored; the change alone marks the page dirty.
            combo.onChanged.AddListener(index => dirty());
            return combo;
        }

        // A yes/no dialog, hidden until shown.
        internal static Dialog Dialog(string name, Transform parent)
        {
            // Internal so MenuExtras can build its confirm dialogs the same way.
            GameObject go = Kit.UiObj(name, parent);
            Dialog dialog = go.AddComponent<Dialog>();
            Kit.Wire(dialog, "title", Kit.Label("Title", go.transform));
            Kit.Wire(dialog, "label", Kit.Label("Text", go.transform));
            // Yes and No call the dialog's own handlers, which carry the player's answer.
            Kit.Button("Yes", go.transform, "Yes", dialog.OnYesClicked);
            Kit.Button("No", go.transform, "No", dialog.OnNoClicked);
            go.SetActive(false);
            return dialog;
        }
    }
}
