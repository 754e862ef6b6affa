using System.Linq;
using HistoryEvents;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Selecting a city by its nameplate, its followers from its popup, renaming both, and the world overview.</summary>
    public class SelectionTests
    {
        [Fact]
        public void TheNameplateOpensTheCityPopupWhereTheCityAndItsFollowersAreSelectedAndRenamed()
        {
            Map map = Play.NewGame();
            City city = map.cities.Single();
            string oldName = city.CityName;
            Play.Click("FeedbackControls/cityNameplateParent/CityNameplate(Clone)");
            string popup = Play.Run("show UI/CityPopup");
            Assert.Contains("Name: [text field: \"" + oldName.ToUpper() + "\"]", popup);
            Assert.Contains("Followers/Follower" + city.followers.Count + "/Text: \"" + city.followers.Last().CurrentName + "\"", popup);
            Assert.Contains("Needs/Sustenance: \"Food ", popup);

            Play.Run("type UI/CityPopup/Name New Haven");
            Assert.Equal("New Haven", city.CityName);
            Assert.Contains("cityNameText: \"New Haven\"", Play.Run("show FeedbackControls"));
            HistoryEvent renamed = HistoryManager.GetInstance().historyEvents.Last();
            Assert.Equal(EventType.CityRenamed, renamed.type);
            Assert.Equal(oldName + " ", renamed.textStrings[0].text);
            // An empty name is refused: the field shows the name again.
            Play.Run("type UI/CityPopup/Name");
            Assert.Equal("New Haven", city.CityName);
            Assert.Contains("Name: [text field: \"NEW HAVEN\"]", Play.Run("show UI/CityPopup"));

            Follower first = city.followers[0];
            Play.Click("UI/CityPopup/Followers/Follower1");
            Assert.Same(first, FeedbackControls.instance.activeFollower);
            string followerPopup = Play.Run("show UI/FollowerPopup");
            Assert.Contains("Name: [text field: \"" + first.CurrentName.ToUpper() + "\"]", followerPopup);
            Assert.Contains(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Age: [fill {0:0.00}]", (float)first.age / first.maxAge), followerPopup);
            Assert.Contains("Hunger: [fill ", followerPopup);
            Play.Click("UI/FollowerPopup/Next");
            Follower second = city.followers[1];
            Assert.Same(second, FeedbackControls.instance.activeFollower);
            Play.Run("type UI/FollowerPopup/Name Ada");
            Assert.Equal("Ada", second.CurrentName);
            Assert.NotEqual("Ada", first.CurrentName);
        }

        [Fact]
        public void TheOverviewOpensWithTwoCitiesWithARowForEach()
        {
            Map map = Play.NewGame();
            Play.Run("key O");
            // With one city the overview is not offered yet.
            Assert.Null(GameObject.Find("UI/WorldOverview"));

            // A second city, founded as the developer key F2 founds one.
            Island island = global::World.GetInstance().islands.First(i => i.FindAnyCityLocation().HasValue);
            var location = island.FindAnyCityLocation().Value;
            City second = map.CreateCity(island, location._1, location._2.ToList(), map.CreateFollowerDomain(location._1), true);
            second.BirthFollower(null, null);
            Play.Until(() => GameObject.Find("UI/WorldOverviewToggle").GetComponent<UnityEngine.UI.Toggle>().interactable);

            Play.Run("key O");
            string overview = Play.Run("show UI/WorldOverview");
            Assert.Equal(2, GameObject.Find("UI/WorldOverview/Cities").GetComponentsInChildren<CityInfoUI>().Length);
            Assert.All(map.cities, c => Assert.Contains("cityName: \"" + c.CityName + "\"", overview));
            Assert.Contains("followerCount: \"1\"", overview);
            Play.Run("key O");
            Assert.Null(GameObject.Find("UI/WorldOverview"));

            // A row's city button selects its city and closes the overview.
            Play.Run("key O");
            Play.Click("UI/WorldOverview/Cities/CityInfo(Clone)/City");
            Assert.Null(GameObject.Find("UI/WorldOverview"));
            Assert.Contains("[text field: \"" + map.cities[0].CityName.ToUpper() + "\"]", Play.Run("show UI/CityPopup/Name"));
        }
    }
}
