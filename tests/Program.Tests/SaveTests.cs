/*
 * Tests saving and loading, save versions, the history log and the chronicle left after giving up,
 * by playing through the menu as a player would. SaveAndContinue saves the running game, switches
 * to the menu and loads it back through Continue. Continue waits until the game initializer is
 * gone and a map exists; both helpers are internal, so other test classes can use them. World
 * turns a map into strings so that a whole world can be compared before and after loading, and
 * FreeHutTiles calls a non-public TileDomain method through reflection to list the hut tiles still
 * free.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using HistoryEvents;
using ProtoBuf;
using Smooth.Algebraics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    public class SaveTests
    {
        /// <summary>Saves the running game, goes to the menu and loads it back with Continue; returns the loaded map.</summary>
        internal static Map SaveAndContinue()
        {
            // SaveCurrentGame reports success, and the menu's Continue is enabled only once a save
            // exists.
            Assert.True(SaveDataContext.Get().SaveCurrentGame());
            GameInitializer.SwitchMenu();
            Play.Until(() => GameObject.Find("Menu/Main/Continue") != null);
            Assert.True(GameObject.Find("Menu/Main/Continue").GetComponent<Button>().interactable);
            return Continue();
        }

        /// <summary>Continue on the menu's main page: the newest save loads; returns the loaded map.</summary>
        internal static Map Continue()
        {
            Play.Click("Menu/Main/Continue");
            // Loading is finished when no GameInitializer remains and Map.current is set.
            Play.Until(() => Object.FindObjectOfType<GameInitializer>() == null && Map.current != null);
            return Map.current;
        }

        // What the save must bring back: the cities, their followers' ages and food, the islands and the time.
        private static string[] World(Map map)
        {
            GameTime time = GameTime.GetInstance();
            // One line per city with its name, centre position and each follower's name, age and
            // food, then one line per island position and the total ages; the arrays are compared
            // element by element, so order matters.
            return map.cities.Select(c => c.CityName + " at " + c.centerTile.point + ": "
                    + string.Join(", ", c.followers.Select(f => f.CurrentName + " " + f.age + " " + f.food)))
                .Concat(global::World.GetInstance().islands.Select(i => "island " + i.transform.position))
                .Concat(new[] { "ages " + time.totalAges })
                .ToArray();
        }

        [Fact]
        public void ContinueLoadsTheSavedGameBack()
        {
            Map map = Play.NewGame();
            // A grown child waits in the full city's queue for a hut, held by its parent as well.
            City city = map.cities[0];
            Follower parent = city.followers[0];
            // Born as DeliverChild has a child born.
            ChildData child = city.SpawnChild(parent);
            parent.children.Add(child);
            // Aged to move out with time queued, the child joins the grown children queue because
            // the city is full.
            child.myAge = city.GetChildMoveOutAge;
            GameTime.GetInstance().QueueTime(25f);
            Play.Until(() => city.grownChildrenQueue.Count > 0);
            // Another parent dies; its grown child inherits the hut, on the tile of the parent's invisible death hut.
            Follower dying = city.followers[1];
            ChildData heir = city.SpawnChild(dying);
            dying.children.Add(heir);
            heir.myAge = city.GetChildMoveOutAge;
            // The dying follower leaves a grown heir, and the city has handled the death once its
            // dead list is empty.
            dying.Kill(CauseOfDeath.NoFood);
            Play.Until(() => city.deadFollowers.Count == 0);
            string heirName = city.followers.Single(f => f.homeTile == dying.homeTile).CurrentName;
            // Free hut tiles, the world, the time and the history event types are noted before
            // saving for comparison after the load.
            int free = FreeHutTiles(city).Count();
            SaveDataContext context = SaveDataContext.Get();
            context.name = Option.Some("Ur");
            string[] world = World(map);
            float time = GameTime.GetInstance().totalTime;
            EventType[] history = HistoryManager.GetInstance().historyEvents.Select(e => e.type).ToArray();

            map = SaveAndContinue();

            // Exactly one save header exists, named as set and stored in the save folder under the
            // persistent data path.
            SaveData.Header header = SaveFile.Get().GetAll().Single();
            Assert.Equal("Ur", header.name);
            Assert.Equal(Path.Combine(Application.persistentDataPath, SaveFile.SaveFolder), Path.GetDirectoryName(header.fullPath));
            context = SaveDataContext.Get();
            Assert.Equal(header.fullPath, context.savePath);
            Assert.Equal("Ur", context.name.ValueOr(string.Empty));
            Assert.Equal(world, World(map));
            // Only the frames of the loading itself have passed since.
            Assert.InRange(GameTime.GetInstance().totalTime - time, 0f, 1f);
            Assert.Equal(history, HistoryManager.GetInstance().historyEvents.Select(e => e.type));
            city = map.cities[0];
            // After loading, the queued grown child is the same object as the parent's child, not
            // a second copy.
            Assert.Same(city.followers.Single(f => f.CurrentName == parent.CurrentName).children.Single(), city.grownChildrenQueue.Single());
            Assert.Equal(free, FreeHutTiles(city).Count());
            // The free hut count is unchanged, and the heir's home tile is not free.
            Assert.DoesNotContain(city.followers.Single(f => f.CurrentName == heirName).homeTile, FreeHutTiles(city));
        }

        static System.Collections.Generic.IEnumerable<Tile> FreeHutTiles(City city)
        {
            // IsFree is a non-public instance method invoked for each hut centre tile, and ToList
            // evaluates it once so the result stays fixed.
            MethodInfo isFree = typeof(TileDomain).GetMethod("IsFree", BindingFlags.NonPublic | BindingFlags.Instance);
            return city.followerDomain.GetHutCenterTiles().Where(t => (bool)isFree.Invoke(city.followerDomain, new object[] { t })).ToList();
        }

        [Fact]
        public void SavesOfAnotherMajorVersionAreNotOffered()
        {
            Play.NewGame();
            SaveDataContext context = SaveDataContext.Get();
            Assert.True(context.SaveCurrentGame());
            string path = context.savePath;

            // The same save under the header of the next major version, beside a file that isn't a save.
            string other = Path.Combine(Path.GetDirectoryName(path), "other" + SaveFile.Extension);
            using (FileStream input = File.OpenRead(path))
            using (FileStream output = File.Create(other))
            {
                // A save starts with a Base128 length-prefixed header under field 1; it is read,
                // its major version raised by one and written out, then the rest of the stream is
                // copied unchanged, so only the version differs.
                SaveData.Header header = (SaveData.Header)SaveData.Model.DeserializeWithLengthPrefix(input, null, typeof(SaveData.Header), PrefixStyle.Base128, 1);
                header.major++;
                SaveData.Model.SerializeWithLengthPrefix(output, header, typeof(SaveData.Header), PrefixStyle.Base128, 1);
                input.CopyTo(output);
            }
            // A file with the save extension that holds plain text instead of a save.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(path), "broken" + SaveFile.Extension), "no save");

            // Of the three files with the save extension, GetAll lists two.
            Assert.Equal(2, SaveFile.Get().GetAll().Count);
            // The raised major version is reported as UnsupportedVersion by both the header check
            // and a full load.
            Assert.Equal(SaveData.SupportResult.UnsupportedVersion, SaveData.Support(SaveFile.Get().LoadHeader(other)));
            context.savePath = other;
            Assert.Equal(SaveData.SupportResult.UnsupportedVersion, SaveFile.Get().Load(context));

            // Deleting the real save leaves no save available although the other version's file
            // remains, so Continue on a fresh main page is disabled.
            SaveFile.Get().Delete(path);
            Assert.False(File.Exists(path));
            Assert.False(SaveFile.Get().IsAnyAvailable());
            GameInitializer.SwitchMenu();
            Play.Until(() => GameObject.Find("Menu/Main/Continue") != null);
            Assert.False(GameObject.Find("Menu/Main/Continue").GetComponent<Button>().interactable);
        }

        [Fact]
        public void HistoryRecordsTheGamesEventsWithTheirTextKeys()
        {
            City city = Play.NewGame().cities[0];
            HistoryManager history = HistoryManager.GetInstance();

            HistoryEvent start = history.historyEvents.Single(e => e.type == EventType.GameStart);
            Assert.Equal("HISTORY_EVENT_GAMESTART_TITLE", start.titleStrings.Single().text);
            // The game start text is one of three variations, each made of its part 1.
            Assert.Matches("^HISTORY_EVENT_GAMESTART_TEXT_[123]_1$", start.textStrings.Single().text);
            // A variation's text parts are numbered from 1 within each event.
            HistoryEvent built = history.historyEvents.Single(e => e.type == EventType.CityBuilt);
            string[] parts = built.textStrings.Where(k => k.isKey).Select(k => k.text).ToArray();
            // The key parts end in _1, _2 and so on in order: the suffix from the last underscore
            // of the k-th key must be _k.
            Assert.Equal(Enumerable.Range(1, parts.Length).Select(n => "_" + n), parts.Select(k => k.Substring(k.LastIndexOf('_'))));
            Assert.All(parts, k => Assert.StartsWith("HISTORY_EVENT_CITYBUILT_TEXT_", k));

            string old = city.CityName;
            // Renaming records a CityRenamed event as the last one, whose text is the old name and
            // a space, the key, then a space and the new name, stamped with the current cycle.
            city.CityName = "Ur";
            HistoryEvent renamed = history.historyEvents.Last();
            Assert.Equal(EventType.CityRenamed, renamed.type);
            Assert.Equal(new[] { old + " ", "HISTORY_EVENT_CITYRENAMED_TEXT", " Ur" }, renamed.textStrings.Select(k => k.text));
            Assert.Equal(CalendarProgressionSystem.instance.CurrentCycle, renamed.cycle);
        }

        [Fact]
        public void GivingUpWritesAChronicleThatTheGraveyardListsAndOpens()
        {
            Play.NewGame();
            SaveDataContext context = SaveDataContext.Get();
            context.name = Option.Some("Ur");
            Assert.True(context.SaveCurrentGame());
            int events = HistoryManager.GetInstance().historyEvents.Count;

            // Giving up asks for confirmation; after Yes the game over screen comes up and
            // continuing leads to the end screen.
            Object.FindObjectOfType<GameOverUI>().GiveUp();
            EngineHost.RunFrame();
            Play.Click("UI/GameOver/GiveUp/Yes");
            Play.Until(() => GameOverUI.IsActive);
            Play.Click("UI/GameOver/continueButton");
            Play.Until(() => GameObject.Find("EndScreen/ShowChronicle") != null);

            // The game's saves are gone; its chronicle stands in the graveyard.
            Assert.Empty(SaveFile.Get().GetAll());
            // The chronicle's header keeps the save's name.
            Assert.Equal("Ur", ChroniclerSaveData.LoadHeader(ChroniclerSaveData.GetAllFiles().Single().FullName).name);
            Assert.Equal("Ur", GameObject.Find("EndScreen/SaveName").GetComponent<Text>().text);
            Play.Click("EndScreen/ShowChronicle");
            // The chronicle shows one child per history event recorded before giving up.
            Play.Until(() => GameObject.Find("EndScreen/Chronicle/Events").transform.childCount == events);

            Play.Click("EndScreen/Exit");
            Play.Until(() => GameObject.Find("Menu/Main/Graveyard") != null);
            Play.Click("Menu/Main/Graveyard");
            // The graveyard lists the single chronicle, and loading it reopens the end screen with
            // the same name.
            Assert.Single(GameObject.Find("Menu/Graveyard/List").transform.Cast<Transform>());
            Play.Click("Menu/Graveyard/List/Chronicle(Clone)/Load");
            Play.Until(() => GameObject.Find("EndScreen/SaveName") != null);
            Assert.Equal("Ur", GameObject.Find("EndScreen/SaveName").GetComponent<Text>().text);
        }
    }
}
