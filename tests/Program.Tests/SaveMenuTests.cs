using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Continue in a fresh start, the world's pause menu and its save under a name, a long game's save and one during a trade deal.</summary>
    public class SaveMenuTests
    {
        // What the player sees of the world: the city's name and followers, and the calendar.
        static string Screen()
        {
            return Play.Run("show FeedbackControls") + Play.Run("show UI/Calendar");
        }

        [Fact]
        public void ContinueInAFreshStartBringsTheSameWorldBack()
        {
            Play.NewGame();
            EngineHost.RunFrames(100);
            string world = Screen();

            Play.Restart();
            SaveTests.Continue();

            Assert.Equal(world, Screen());
            Assert.Equal(0, EngineHost.ErrorCount);
        }

        [Fact]
        public void ThePauseMenuSavesUnderANameAndExitsToTheMenu()
        {
            Play.NewGame();
            Play.Until(() => AncestorScreen.Instance.CurrentScreenMode == AncestorScreen.ScreenMode.Overworld);
            Play.Run("key Escape");
            Assert.NotNull(GameObject.Find("UI/PauseMenu"));
            Play.Run("key Escape");
            Assert.Null(GameObject.Find("UI/PauseMenu"));

            Play.Run("key Escape");
            Play.Click("UI/PauseMenu/SaveAndExit");
            Play.Until(() => GameObject.Find("UI/SaveName") != null);
            Button enter = GameObject.Find("UI/SaveName/Enter").GetComponent<Button>();
            Play.Run("type UI/SaveName/Name ");
            Assert.False(enter.interactable);
            Play.Run("type UI/SaveName/Name Ur");
            Play.Click("UI/SaveName/Enter");
            Play.Until(() => GameObject.Find("Menu/Main/Continue") != null);

            Assert.Equal("UR", SaveFile.Get().GetAll().Single().name);
            SaveTests.Continue();
            Assert.Equal("UR", SaveDataContext.Get().name.ValueOr(string.Empty));
            Assert.Equal(0, EngineHost.ErrorCount);
        }

        // The neighbours of a follower who starved think of the dead; the game loaded after goes on.
        [Fact]
        public void AGameLoadedAfterAFollowerStarvedGoesOn()
        {
            Map map = Play.NewGame();
            EngineHost.RunFrames(120);
            map.cities[0].followers[0].Kill(CauseOfDeath.NoFood);
            Play.Until(() => map.followers.Any(f => f.currentThoughtTriggers.ContainsKey(ThoughtTrigger.SadNeighbourDeathStarved)));
            int followers = map.followers.Count;

            map = SaveTests.SaveAndContinue();
            // The chronicler greets the god back; the dialogue's end leads to the world.
            Play.Talk(() => AncestorScreen.Instance.CurrentScreenMode == AncestorScreen.ScreenMode.Overworld && !AncestorScreen.Instance.Transitioning);
            float time = GameTime.GetInstance().totalTime;
            EngineHost.RunFrames(300);

            Assert.True(GameTime.GetInstance().totalTime > time);
            Assert.Equal(followers, map.followers.Count);
            Assert.Equal(0, EngineHost.ErrorCount);
        }

        // A thought that a city triggers in all its followers is one argument that each of them
        // holds; the save must keep it one, however long the game ran.
        [Fact]
        public void AGameOfSixtyAgesWithThreeCitiesSavesEveryAgeAndLoads()
        {
            Map map = Play.NewGame();
            global::World world = global::World.GetInstance();
            while (map.cities.Count < 3)
            {
                // What the developer key F2 does: a city with four followers on a random island.
                Island island = world.islands.Random().value;
                IslandGetters.FindAnyCityLocation(island).Do(found =>
                {
                    City city = map.CreateCity(island, found._1, found._2.ToList(), map.CreateFollowerDomain(found._1), true);
                    for (int i = 0; i < 4; i++)
                    {
                        city.BirthFollower(null, null);
                    }
                });
            }
            GameTimeSpeeds.Instance.SetSpeed(3);
            GameTime time = GameTime.GetInstance();
            for (int age = time.totalAges + 1; age <= 60; age++)
            {
                Play.Until(() => time.totalAges >= age);
                Assert.True(SaveDataContext.Get().SaveCurrentGame(), "no save at age " + age);
            }
            string[] cities = map.cities.Select(c => c.CityName + " " + c.followers.Count).ToArray();
            int errors = EngineHost.ErrorCount;

            map = SaveTests.SaveAndContinue();

            Assert.Equal(cities, map.cities.Select(c => c.CityName + " " + c.followers.Count));
            Assert.Equal(errors, EngineHost.ErrorCount);
        }

        // A deal is one object in both cities' lists, held again by its traders and their orders.
        [Fact]
        public void AGameSavesAndLoadsWhileATradeDealIsUnderWay()
        {
            Map map = Play.NewGame();
            City seller = DiplomacyTests.FoundCity(map);
            seller.cProps.storage.totalGems = (int)seller.cProps.storage.GemsMax;
            // With food in store (as F4 fills it) no follower starves: a neighbour's death is a thought
            // of the living that holds the dead follower.
            map.cities.ForEach(c => c.cProps.storage.AddFood(Values.storage.maxStoredFoodInCity));
            GameTimeSpeeds.Instance.SetSpeed(3);
            Play.Until(() => map.cities[0].cProps.trade.activeTradeDeals.Count > 0, 20000);
            TradeDeal deal = map.cities[0].cProps.trade.activeTradeDeals[0];
            // The traders meet and trade, the cow waiting nearby.
            Play.Until(() => deal.trader1.agent.CurrentAction is Sylatro.Actions.Trader && deal.tradeCow.agent.CurrentAction is Sylatro.Actions.WaitForSemaphore);
            int errors = EngineHost.ErrorCount;

            map = SaveTests.SaveAndContinue();

            deal = map.cities[0].cProps.trade.activeTradeDeals[0];
            Assert.Contains(deal, map.cities[1].cProps.trade.activeTradeDeals);
            Assert.Same(deal, deal.trader1.TradeDeal);
            Assert.Equal(errors, EngineHost.ErrorCount);
        }
    }
}
