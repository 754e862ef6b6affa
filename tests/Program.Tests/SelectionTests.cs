/*
 * Each test starts its own game through the Play helper and checks both the rendered text and the
 * game objects behind it. Play clicks UI paths, runs text commands such as "show", "type", "key"
 * and "click", and returns the text of a UI subtree. The tests reach a selection from the city
 * nameplate, from a world overview row and from clicks on objects in the world. They check that
 * each selection opens the matching city or follower popup, and that renames reach the model, the
 * nameplate and the history log.
 */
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
            // Single fails the test unless the new game has exactly one city.
            City city = map.cities.Single();
            string oldName = city.CityName;
            Play.Click("FeedbackControls/cityNameplateParent/CityNameplate(Clone)");
            string popup = Play.Run("show UI/CityPopup");
            // The popup shows its name field upper-cased, so the expected text uses ToUpper, while
            // the city keeps the name's original case.
            Assert.Contains("Name: [text field: \"" + oldName.ToUpper() + "\"]", popup);
            // Follower rows are numbered from 1, so the row numbered with the follower count shows
            // the last follower in the list.
            Assert.Contains("Followers/Follower" + city.followers.Count + "/Text: \"" + city.followers.Last().CurrentName + "\"", popup);
            Assert.Contains("Needs/Sustenance: \"Food ", popup);

            // "type" with a field path and text fills that field. The rename is then checked on
            // the city, on the nameplate text in FeedbackControls and on the newest history event.
            Play.Run("type UI/CityPopup/Name New Haven");
            Assert.Equal("New Haven", city.CityName);
            Assert.Contains("cityNameText: \"New Haven\"", Play.Run("show FeedbackControls"));
            HistoryEvent renamed = HistoryManager.GetInstance().historyEvents.Last();
            Assert.Equal(EventType.CityRenamed, renamed.type);
            // The CityRenamed event's first text piece holds the old name followed by a space, not
            // the new one.
            Assert.Equal(oldName + " ", renamed.textStrings[0].text);
            // An empty name is refused: the field shows the name again.
            Play.Run("type UI/CityPopup/Name");
            Assert.Equal("New Haven", city.CityName);
            // After the refusal the field is filled again with the kept name, upper-cased.
            Assert.Contains("Name: [text field: \"NEW HAVEN\"]", Play.Run("show UI/CityPopup"));

            Follower first = city.followers[0];
            // Row Follower1 belongs to index 0 of the city's follower list, matching the numbering
            // checked above.
            Play.Click("UI/CityPopup/Followers/Follower1");
            Assert.Same(first, FeedbackControls.instance.activeFollower);
            string followerPopup = Play.Run("show UI/FollowerPopup");
            Assert.Contains("Name: [text field: \"" + first.CurrentName.ToUpper() + "\"]", followerPopup);
            // The age bar's fill is age divided by maxAge, printed with two decimals in the
            // invariant culture so the machine's decimal separator doesn't matter; for example,
            // age 10 and maxAge 40 would show "[fill 0.25]".
            Assert.Contains(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Age: [fill {0:0.00}]", (float)first.age / first.maxAge), followerPopup);
            Assert.Contains("Hunger: [fill ", followerPopup);
            // Next moves the selection to the following follower, index 1.
            Play.Click("UI/FollowerPopup/Next");
            Follower second = city.followers[1];
            Assert.Same(second, FeedbackControls.instance.activeFollower);
            Play.Run("type UI/FollowerPopup/Name Ada");
            Assert.Equal("Ada", second.CurrentName);
            // Renaming the selected follower leaves the one selected before it unchanged.
            Assert.NotEqual("Ada", first.CurrentName);
        }

        [Fact]
        public void TheOverviewOpensWithTwoCitiesWithARowForEach()
        {
            Map map = Play.NewGame();
            // With one city, pressing O must open nothing; the null Find below checks this.
            Play.Run("key O");
            // With one city the overview is not offered yet.
            Assert.Null(GameObject.Find("UI/WorldOverview"));

            // A second city, founded as the developer key F2 founds one.
            Island island = global::World.GetInstance().islands.First(i => i.FindAnyCityLocation().HasValue);
            // _1 is passed as the new city's location and _2 as its tile list, and the follower
            // domain is built from the same location.
            var location = island.FindAnyCityLocation().Value;
            City second = map.CreateCity(island, location._1, location._2.ToList(), map.CreateFollowerDomain(location._1), true);
            // The new city gets one follower here, which the followerCount "1" row below relies
            // on.
            second.BirthFollower(null, null);
            // The overview toggle becomes interactable only after some frames, so frames are run
            // until it does before O is pressed.
            Play.Until(() => GameObject.Find("UI/WorldOverviewToggle").GetComponent<UnityEngine.UI.Toggle>().interactable);

            Play.Run("key O");
            string overview = Play.Run("show UI/WorldOverview");
            // The overview has one CityInfoUI row for each of the two cities.
            Assert.Equal(2, GameObject.Find("UI/WorldOverview/Cities").GetComponentsInChildren<CityInfoUI>().Length);
            Assert.All(map.cities, c => Assert.Contains("cityName: \"" + c.CityName + "\"", overview));
            Assert.Contains("followerCount: \"1\"", overview);
            // O toggles the overview, so a third press closes it again.
            Play.Run("key O");
            Assert.Null(GameObject.Find("UI/WorldOverview"));

            // A row's city button selects its city and closes the overview.
            Play.Run("key O");
            // The path finds the first row, and the check below expects that row to be the first
            // city in map.cities.
            Play.Click("UI/WorldOverview/Cities/CityInfo(Clone)/City");
            Assert.Null(GameObject.Find("UI/WorldOverview"));
            Assert.Contains("[text field: \"" + map.cities[0].CityName.ToUpper() + "\"]", Play.Run("show UI/CityPopup/Name"));
        }

        [Fact]
        public void AClickInTheWorldPicksWhatIsUnderThePointer()
        {
            Map map = Play.NewGame();
            City city = map.cities[0];
            Animal animal = Object.FindObjectsOfType<Animal>().First(a => a.animalType == AnimalType.Antelope);
            // "click" on an object's path answers "clicked <path>" and a newline when the pointer
            // hit that object.
            Assert.Equal("clicked " + Play.PathOf(animal.transform) + "\n", Play.Run("click " + Play.PathOf(animal.transform)));
            string page = Play.Run("show UI/SelectPopup");
            // The page title is checked as its text key, with the animal type at its end.
            Assert.Contains("SelectAnimalPage/animalTypeText: \"POPUP_SELECTABLE_ANIMAL_TITLE_ANTELOPE\"", page);
            // The habitat line shows the antelope's first preferred habitat type.
            Assert.Contains("SelectAnimalPage/habitatValueText: \"" + animal.aValues.habitatPreferredTypes[0] + "\"", page);

            // The main building selects its city; its land around it does not.
            Play.Run("click " + Play.PathOf(city.transform));
            // The city's root object stands for its land, and clicking it opens no city popup.
            Assert.Null(GameObject.Find("UI/CityPopup"));
            Play.Run("click " + Play.PathOf(city.transform) + "/MainBuilding");
            Assert.Contains("[text field: \"" + city.CityName.ToUpper() + "\"]", Play.Run("show UI/CityPopup/Name"));
            // Selecting the city also closes the animal's select popup.
            Assert.Null(GameObject.Find("UI/SelectPopup"));

            // A hut picks its follower, a second click on it lets go; a follower is picked by its model too.
            Hut hut = city.GetComponentsInChildren<Hut>().First();
            // A hut selects its follower and shows the follower popup in place of the city popup.
            Play.Run("click " + Play.PathOf(hut.transform));
            Assert.Same(hut.follower, FeedbackControls.instance.activeFollower);
            Assert.Null(GameObject.Find("UI/CityPopup"));
            Assert.Contains("Name: [text field: \"" + hut.follower.CurrentName.ToUpper() + "\"]", Play.Run("show UI/FollowerPopup"));
            // A second click on the same hut clears the selection and closes the popup.
            Play.Run("click " + Play.PathOf(hut.transform));
            Assert.Null(FeedbackControls.instance.activeFollower);
            Assert.Null(GameObject.Find("UI/FollowerPopup"));
            Follower other = city.followers.First(f => f != hut.follower);
            // The follower's last FollowerAnimation child is the one clicked, and it selects its
            // follower.
            Play.Run("click " + Play.PathOf(other.GetComponentsInChildren<FollowerAnimation>().Last().transform));
            Assert.Same(other, FeedbackControls.instance.activeFollower);

            // The island's ground lets go of everything.
            Play.Run("click " + Play.PathOf(global::World.GetInstance().islands[0].transform));
            Assert.Null(FeedbackControls.instance.activeFollower);
            Assert.Null(GameObject.Find("UI/FollowerPopup"));
            // The whole sequence must log no engine errors.
            Assert.Equal(0, EngineHost.ErrorCount);
        }
    }
}
