/*
 * Builds the world scene in code, one object per system, tagging those that others look up and
 * handing each its references through Kit.Wire by field name. Build runs top to bottom so that an
 * object exists before it is wired into another. Pairs that point at each other, such as the map
 * and the commandment manager, get their second link only once both exist. The private helpers
 * build the speed bar and the minimap, and fill Values and Map with their assets and prefabs. A
 * closing pass runs Kit.AutoWire over every root object of the world scene.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Scene 2: the world, with what the new-game path finds by tag, by search or by wiring. The
    /// objects are made in the order the code needs them: GameTime first, as the systems register
    /// with it when they are enabled.
    /// </summary>
    public static class WorldScene
    {
        public static void Build()
        {
            // Values is filled with its settings assets straight away, before any of the game
            // systems below it are added.
            Values values = Kit.Add<Values>("Values");
            // The keyboard's actions (Startup.SetupInput's names), each bound by the part of the scene that answers it.
            Kit.Add<Hotkeys>("Hotkeys").bindings = new Hotkeys.Binding[0];
            Kit.Add<FullscreenWindowManager>("FullscreenWindowManager");
            WireValues(values);

            GameTime gameTime = Kit.Add<GameTime>("GameTime");
            gameTime.tag = GameTime.TAG;
            GameTimeSpeeds speeds = gameTime.gameObject.AddComponent<GameTimeSpeeds>();
            // GameTimeSpeeds sits on the GameTime object and is given it as its gameTime. The save
            // context, speed bar, game-over screen and extras all take this speeds component
            // rather than GameTime itself.
            Kit.Wire(speeds, "gameTime", gameTime);

            Camera camera = Kit.Add<Camera>("Main Camera");
            // The MainCamera tag is what Unity's Camera.main looks for, so Camera.main returns
            // this camera and not the untagged minimap camera added later.
            camera.tag = "MainCamera";
            CameraTransform cameraTransform = camera.gameObject.AddComponent<CameraTransform>();
            // CameraTransform drives the camera's own transform, and it is also the camera
            // reference the save context keeps.
            Kit.Wire(cameraTransform, "cam", camera.transform);
            CameraController cameraController = camera.gameObject.AddComponent<CameraController>();
            // Clicks on the world (FeedbackControls reads DragCamera.click), and the antialiasing option.
            camera.gameObject.AddComponent<DragCamera>();
            camera.gameObject.AddComponent<AAOptionHandler>();

            // global:: selects the World type in the global namespace rather than any World name
            // that would resolve inside Player.
            global::World world = Kit.Add<global::World>("World");
            world.tag = global::World.TAG;
            WorldGenerator generator = world.gameObject.AddComponent<WorldGenerator>();
            Kit.Wire(generator, "islandPrefab", Prefabs.Island);

            Canvas ui = Kit.Canvas("UI");
            BulletinBoard bulletinBoard = Kit.Add<BulletinBoard>("BulletinBoard", ui.transform);
            BuildMiniMap(ui.transform);

            // The commandment manager is made before the map because WireMap hands it to the map.
            // Its own map link has to wait until the map exists.
            CommandmentManager commandments = Kit.Add<CommandmentManager>("CommandmentManager");
            Map map = Kit.Add<Map>("Map");
            WireMap(map, world, commandments);
            // GlobalFaith, War, the influence system, GamePace and FortuneSystem all share the Map
            // object, and fortune is given this GamePace instance.
            GlobalFaith globalFaith = map.gameObject.AddComponent<GlobalFaith>();
            Kit.Wire(globalFaith, "map", map);
            Kit.Wire(globalFaith, "values", Assets.Get<GlobalFaithValues>());
            map.gameObject.AddComponent<War>();
            map.gameObject.AddComponent<Sylatro.InfluenceSystem>();
            GamePace gamePace = map.gameObject.AddComponent<GamePace>();
            FortuneSystem fortune = map.gameObject.AddComponent<FortuneSystem>();
            Kit.Wire(fortune, "gamePace", gamePace);
            // This is the second half of the map and commandment link, set only now that both
            // objects exist.
            Kit.Wire(commandments, "map", map);

            CityCreator cityCreator = Kit.Add<CityCreator>("CityCreator");
            cityCreator.tag = CityCreator.TAG;
            // CityCreator takes the city prefab's GameObject, while WireMap gives Map the
            // Prefabs.City value itself.
            Kit.Wire(cityCreator, "cityPrefab", Prefabs.City.gameObject);
            Kit.Add<SFXPlayer>("SFXPlayer");
            // Twitch: signed in with the token kept in the options, the world joins the streamer's chat.
            GameObject twitch = Kit.Obj("TwitchAPI");
            twitch.tag = TwitchAPI.TAG;
            // The flag is set right after AddComponent, so it is already true when the component's
            // Start runs, which is after this method returns.
            twitch.AddComponent<TwitchAPI>().ConnectToChatOnStart = true;
            Kit.Add<Log>("Log").tag = Log.TAG;

            CalendarProgressionSystem calendar = Kit.Add<CalendarProgressionSystem>("Calendar", ui.transform);
            // Each text array holds a single label, made as a child of the calendar object.
            Kit.Wire(calendar, "periodTexts", new[] { Kit.Label("Period", calendar.transform) });
            Kit.Wire(calendar, "cycleTexts", new[] { Kit.Label("Cycle", calendar.transform) });
            HistoryManager history = Kit.Add<HistoryManager>("HistoryManager");
            history.tag = HistoryManager.TAG;
            Kit.Wire(history, "values", Assets.Get<ChroniclerValues>());
            // Both trackers live on the history object and are added inline as they are wired.
            Kit.Wire(history, "followerActionTracker", history.gameObject.AddComponent<FollowerActionTracker>());
            Kit.Wire(history, "followerDeathTracker", history.gameObject.AddComponent<FollowerDeathTracker>());
            // The calendar can only be given the history manager once it exists, so this link
            // comes after the history manager is added.
            Kit.Wire(calendar, "historyManager", history);

            SeasonValues seasonValues = Assets.Get<SeasonValues>();
            // The season asset's cloud list is filled in code with one plain SnowCloud prefab. The
            // super list is the very same List object, so a change made through either field shows
            // in both.
            seasonValues.snowCloudPrefabs = new List<SnowCloud> { Prefabs.Plain("SnowCloud", typeof(SnowCloud)).GetComponent<SnowCloud>() };
            seasonValues.superSnowCloudPrefabs = seasonValues.snowCloudPrefabs;
            SeasonManager seasons = Kit.Add<SeasonManager>("SeasonManager");
            Kit.Wire(seasons, "seasonValues", Assets.Get<SeasonValues>());
            Kit.Wire(seasons, "progressionSystem", calendar);

            Statistics statistics = Kit.Add<Statistics>("Statistics");
            statistics.tag = Statistics.TAG;
            Kit.Wire(statistics, "_map", map);
            Kit.Wire(statistics, "_commandmentManager", commandments);

            GodCurrency godCurrency = Kit.Add<GodCurrency>("GodCurrency");
            Kit.Wire(godCurrency, "map", map);
            Kit.Wire(godCurrency, "bulletinBoard", bulletinBoard);

            GameOverUI gameOver = Kit.Add<GameOverUI>("GameOver", ui.transform);
            Kit.Wire(gameOver, "map", map);
            // The game-over screen's gameTime field is given the GameTimeSpeeds component, not the
            // GameTime one.
            Kit.Wire(gameOver, "gameTime", speeds);
            ScreenFade fade = gameOver.gameObject.AddComponent<ScreenFade>();
            fade.speed = 2f;
            fade.ignoreTimeScale = true;
            Kit.Wire(gameOver, "screenFade", fade);
            // The give-up dialog is built by the menu scene code as a child of the game-over
            // object.
            Kit.Wire(gameOver, "giveUpDialog", MenuScenes.Dialog("GiveUp", gameOver.transform));

            // The shared tooltip, which the death icons find by name.
            GameObject tooltip = Kit.UiObj("Tooltip", ui.transform);
            tooltip.tag = "TooltipGraphic";
            // The CanvasGroup is added ahead of TooltipGraphic, so it is already on the object
            // when TooltipGraphic's Awake runs.
            tooltip.AddComponent<CanvasGroup>();
            TooltipGraphic graphic = tooltip.AddComponent<TooltipGraphic>();
            Kit.Wire(graphic, "label", Kit.Label("Text", tooltip.transform));
            Kit.Wire(graphic, "rectTrans", tooltip.transform);

            AncestorScreen ancestorScreen = Kit.Add<AncestorScreen>("AncestorScreen", ui.transform);
            // The ancestor screen takes the camera's transform as _cameraRig and its
            // CameraController as _worldCamera.
            Kit.Wire(ancestorScreen, "_cameraRig", camera.transform);
            Kit.Wire(ancestorScreen, "_worldCamera", cameraController);
            Kit.Add<CommandmentHistoryTreeUI>("CommandmentHistory", ui.transform);
            BuildSpeed(ui.transform, speeds);
            GameObject music = Kit.Obj("Music");
            // Both audio sources exist before MusicPlaylist is added, so they are already on the
            // object when its Awake runs.
            music.AddComponent<AudioSource>();
            music.AddComponent<AudioSource>();
            music.AddComponent<MusicPlaylist>();
            Kit.Add<EnvironmentalSoundManager>("EnvironmentalSound");

            // The scene's other systems; their references are wired below, each to the one the scene holds.
            Kit.Add<AdvisorManager>("AdvisorManager");
            Kit.Add<InformationPanel>("InformationPanel", ui.transform);
            Kit.Add<TaskData>("TaskData");
            WordDiscovery words = Kit.Add<WordDiscovery>("WordDiscovery");
            words.gameObject.AddComponent<WordTreeDiscovery>();
            Kit.Add<SimpleFollowerCreator>("SimpleFollowerCreator");
            Kit.Add<DeathQueue>("DeathQueue");
            Kit.Add<DeathQueueSaveData>("DeathQueueSaveData");
            Kit.Add<ChallengeSystem>("ChallengeSystem");
            TechTreeManager techTree = Kit.Add<TechTreeManager>("TechTreeManager");
            techTree.gameObject.AddComponent<TechBonus>();
            Kit.Add<AssociationList>("AssociationList");
            Kit.Add<DoctrineManager>("DoctrineManager");
            Kit.Add<DynamicTargetFinder>("DynamicTargetFinder");
            Kit.Add<DrawTradeRelationsLine>("TradeRelations");
            FeedbackControls feedback = Kit.Add<FeedbackControls>("FeedbackControls");
            // The selection UI is built around the FeedbackControls just added, under the canvas
            // and with the main camera.
            WorldSelection.Build(feedback, ui.transform, camera);
            Kit.Add<RemnantManager>("RemnantManager");
            Kit.Add<GlobalGameStatsManager>("GlobalGameStatsManager");
            // This second Camera is left untagged and carries the minimap camera component.
            Kit.Add<Camera>("MiniMapCamera").gameObject.AddComponent<MiniMapCamera>();
            Kit.Wire(Kit.Add<NamePlateSorting>("NamePlateSorting"), "gameCamera", camera);

            Button proclaim = Kit.Button("AddCommandmentButton", ui.transform, "Proclaim");
            proclaim.gameObject.AddComponent<LocalizedTooltip>();
            // The Proclaim button reaches the manager through a public field rather than through
            // Kit.Wire.
            commandments.AddCommandmentButton = proclaim;

            // The save context is filled once every object it points to exists. Its camera is the
            // CameraTransform and its gameTimeSpeeds is the speeds component.
            SaveDataContext context = Kit.Add<SaveDataContext>("SaveDataContext");
            context.tag = SaveDataContext.TAG;
            context.gameTime = gameTime;
            context.gameTimeSpeeds = speeds;
            context.world = world;
            context.map = map;
            context.cmdManager = commandments;
            context.camera = cameraTransform;
            context.seasonManager = seasons;
            context.statistics = statistics;
            context.bulletinBoard = bulletinBoard;
            context.gameOver = gameOver;
            // The remaining builders each get the references they need. WorldSaveMenu comes after
            // the context is filled, since it is handed that context.
            WorldTechTree.Build(ui.transform, techTree);

            UnderworldRooms.BuildWorldButtons(ancestorScreen);
            WorldExtras.Build(ui.transform, map, world, cameraController, commandments, speeds);
            WorldSaveMenu.Build(ui, context);
            WorldMessages.Build(ui.transform);

            WorldCommandments.Build(ui.transform, commandments);

            WorldDiplomacy.Build(ui.transform);

            WorldCities.Build();

            // This pass over every root object of the scene at Game.WorldIndex runs after all the
            // builders above, so the objects they made are included in Kit.AutoWire.
            foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(Game.WorldIndex).GetRootGameObjects())
            {
                Kit.AutoWire(root);
            }
        }

        // The speed toggles, one group with the current speed's toggle on: a toggle turned on sets
        // its speed (0 pauses), and the keys 1 to 3 and Space go through ScriptableSpeed.
        private static void BuildSpeed(Transform parent, GameTimeSpeeds speeds)
        {
            ScriptableSpeed speed = Kit.Add<ScriptableSpeed>("Speed", parent);
            ToggleGroup group = speed.gameObject.AddComponent<ToggleGroup>();
            // The array order is the speed index: pause is 0 and the Nx toggles are 1 to 3. The
            // same strings are also the field names wired on ScriptableSpeed.
            string[] names = { "pauseToggle", "speed1Toggle", "speed2Toggle", "speed3Toggle" };
            for (int i = 0; i < names.Length; i++)
            {
                // Each pass makes its own copy because the lambda would otherwise capture the
                // single loop variable i, and after the loop every listener would read 4.
                int index = i;
                // The labels come out as Pause, 1x, 2x and 3x, and only the 1x toggle starts on.
                Toggle toggle = Kit.Toggle(names[i], speed.transform, i == 0 ? "Pause" : i + "x", i == 1);
                toggle.group = group;
                toggle.onValueChanged.AddListener(on =>
                {
                    // In a ToggleGroup, switching also fires this handler for the toggle going
                    // off, so only the toggle turned on sets the speed.
                    if (on)
                    {
                        speeds.SetSpeed(index);
                    }
                });
                Kit.Wire(speed, names[i], toggle);
            }
            Kit.Bind("Speed1", () => speed.SetSpeed(1));
            Kit.Bind("Speed2", () => speed.SetSpeed(2));
            Kit.Bind("Speed3", () => speed.SetSpeed(3));
            Kit.Bind("Pause", speed.TogglePause);
        }

        // The minimap, where each important message plays its video (a blank clip of five seconds) for a while.
        private static void BuildMiniMap(Transform parent)
        {
            GameObject go = Kit.UiObj("MiniMap", parent);
            // The object stays inactive while it is built, because Unity holds back Awake and
            // OnEnable for components added to an inactive object. MiniMap therefore first runs
            // when the object is activated at the end, with its fields already wired.
            go.SetActive(false);
            MiniMap miniMap = go.AddComponent<MiniMap>();
            Kit.Wire(miniMap, "_infoButton", Kit.Button("Info", go.transform, "?"));
            Kit.Wire(miniMap, "videoPlayer", go.AddComponent<UnityEngine.Video.VideoPlayer>());
            // VideoMessage is a private nested type of MiniMap, reached by reflection.
            // Activator.CreateInstance with true permits its non-public constructor.
            Type videoMessage = typeof(MiniMap).GetNestedType("VideoMessage", BindingFlags.NonPublic);
            // There is one slot per message type, each stored at its enum value. This relies on
            // the values running from 0 to count minus 1, since a value at or past the count makes
            // SetValue throw.
            Array videos = Array.CreateInstance(videoMessage, Enum.GetValues(typeof(BulletinMessage.MsgType)).Length);
            foreach (BulletinMessage.MsgType type in Enum.GetValues(typeof(BulletinMessage.MsgType)))
            {
                object video = Activator.CreateInstance(videoMessage, true);
                Kit.Wire(video, "messageType", type);
                // Each clip is named after its message type.
                Kit.Wire(video, "clip", EngineHost.CreateVideoClip(type.ToString(), 150, 30));
                videos.SetValue(video, (int)type);
            }
            Kit.Wire(miniMap, "videoMessages", videos);
            go.SetActive(true);
        }

        /// <summary>
        /// Fills Values with one settings asset per field, looked up by type through Assets.Get,
        /// plus five animal assets fetched by name. The strings are field names, so renaming a
        /// field on Values is not caught by the compiler.
        /// </summary>
        private static void WireValues(Values values)
        {
            Kit.Wire(values, "followerValues", Assets.Get<FollowerValues>());
            Kit.Wire(values, "storageValues", Assets.Get<StorageValues>());
            Kit.Wire(values, "cityTraitValues", Assets.Get<CityTraitValues>());
            Kit.Wire(values, "cityFaithValues", Assets.Get<CityFaithValues>());
            Kit.Wire(values, "expertiseValues", Assets.Get<ExpertiseValues>());
            Kit.Wire(values, "tradeValues", Assets.Get<TradeValues>());
            Kit.Wire(values, "diplomacyValues", Assets.Get<DiplomacyValues>());
            Kit.Wire(values, "monumentValues", Assets.Get<MonumentValues>());
            Kit.Wire(values, "thoughtValues", Assets.Get<ThoughtValues>());
            Kit.Wire(values, "commandmentValues", Assets.Get<CommandmentValues>());
            Kit.Wire(values, "influence", Assets.Get<InfluenceValues>());
            Kit.Wire(values, "globalFaithValues", Assets.Get<GlobalFaithValues>());
            Kit.Wire(values, "wordTreeValues", Assets.Get<WordTreeValues>());
            Kit.Wire(values, "techTreeUIValues", Assets.Get<TechTreeUIValues>());
            Kit.Wire(values, "fortuneValues", Assets.Get<FortuneValues>());
            Kit.Wire(values, "calendarValues", Assets.Get<CalendarValues>());
            Kit.Wire(values, "twitchValues", Assets.Get<TwitchValues>());
            Kit.Wire(values, "praiseValues", Assets.Get<PraiseValues>());
            Kit.Wire(values, "mapValues", Assets.Get<MapValues>());
            Kit.Wire(values, "islandValues", Assets.Get<IslandValues>());
            Kit.Wire(values, "waterValues", Assets.Get<WaterValues>());
            Kit.Wire(values, "berryBushValues", Assets.Get<BerryBushValues>());
            Kit.Wire(values, "antelope", Assets.Animal("Antelope"));
            Kit.Wire(values, "lion", Assets.Animal("Lion"));
            Kit.Wire(values, "ostrich", Assets.Animal("Ostrich"));
            Kit.Wire(values, "hyena", Assets.Animal("Hyena"));
            Kit.Wire(values, "hippo", Assets.Animal("Hippo"));
        }

        /// <summary>
        /// Gives Map its world, its commandment manager and its prefabs. It then makes one empty
        /// child object under the map for each folder name and wires that child's transform to the
        /// field of the same name.
        /// </summary>
        private static void WireMap(Map map, global::World world, CommandmentManager commandments)
        {
            Kit.Wire(map, "world", world);
            Kit.Wire(map, "cmdManager", commandments);
            Kit.Wire(map, "cityPrefab", Prefabs.City);
            Kit.Wire(map, "followerPrefab", Prefabs.Follower);
            Kit.Wire(map, "followerHutPrefab", Prefabs.Hut);
            Kit.Wire(map, "simpleFollowerPrefab", Prefabs.SimpleFollower);
            Kit.Wire(map, "constructionSitePrefab", Prefabs.ConstructionSite);
            Kit.Wire(map, "quickConstruction", Prefabs.QuickConstruction);
            Kit.Wire(map, "deathHutPrefab", Prefabs.DeathHut);
            Kit.Wire(map, "orePrefab", Prefabs.Ore);
            Kit.Wire(map, "metalOreMeshPrefab", Prefabs.OreMesh("Metal"));
            Kit.Wire(map, "gemOreMeshPrefab", Prefabs.OreMesh("Gem"));
            Kit.Wire(map, "goldOreMeshPrefab", Prefabs.OreMesh("Gold"));
            Kit.Wire(map, "obsidianOreMeshPrefab", Prefabs.OreMesh("Obsidian"));
            Kit.Wire(map, "berryBushPrefab", Prefabs.BerryBush);
            Kit.Wire(map, "fishSchoolPrefab", Prefabs.FishSchool);
            Kit.Wire(map, "antelopePrefab", Prefabs.Animal<Antelope>());
            Kit.Wire(map, "ostrichPrefab", Prefabs.Animal<Ostrich>());
            Kit.Wire(map, "lionPrefab", Prefabs.Animal<Lion>());
            Kit.Wire(map, "hyenaPrefab", Prefabs.Animal<Hyena>());
            Kit.Wire(map, "hippoPrefab", Prefabs.Animal<Hippo>());
            // The deck and water harbour lists both hold the same single harbour prefab.
            Kit.Wire(map, "harbourBuildingDeckPrefabs", new[] { Prefabs.HarbourBuilding });
            Kit.Wire(map, "harbourBuildingWaterPrefabs", new[] { Prefabs.HarbourBuilding });
            Kit.Wire(map, "farmSelectablePrefab", Prefabs.FarmSelectable);
            // Each of these names is used both as the Prefabs.Plain name and as the Map field it
            // fills.
            foreach (string farmPart in new[] { "farmHousePrefab", "abandonedFarmHousePrefab", "fireParticle", "smallCropPrefab", "mediumCropPrefab", "bigCropPrefab" })
            {
                Kit.Wire(map, farmPart, Prefabs.Plain(farmPart));
            }
            foreach (string folder in new[] { "cityFolder", "constructionSiteFolder", "deathHutFolder", "deathFollowerFolder", "farmFolder",
                "berryBushFolder", "fishFolder", "animalFolder", "metalOreFolder", "gemOreFolder", "goldOreFolder", "obsidianOreFolder" })
            {
                Kit.Wire(map, folder, Kit.Obj(folder, map.transform).transform);
            }
        }
    }
}
