using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Cities that grow: the buildings of their expertise, and monuments.</summary>
    public class CityGrowthTests
    {
        [Fact]
        public void AnExpertiseBuildingIsPlacedByTheCityAndBuiltTierByTierAsItsLevelRises()
        {
            City city = Play.NewGame().cities[0];
            CityExpertise expertise = city.cProps.expertise;
            // Full stores (the developer key F4): food enough for the granary's first level, and metal to build with.
            Play.Run("key F4");
            Assert.Equal(1, expertise.GetLevel(ExpertiseType.Granary));
            Play.Run("key Alpha3");

            Play.Until(() => expertise.GetExpertiseBuilding(ExpertiseType.Granary) != null, 6000);
            ExpertiseBuilding building = expertise.GetExpertiseBuilding(ExpertiseType.Granary);
            Assert.Same(city, building.City);
            Assert.True(building.centerTile.RealDistance(city.centerTile) <= city.influence.tiles.Max(t => t.RealDistance(city.centerTile)));
            Play.Until(() => building.CurrentTier == 1, 6000);
            Assert.Equal(ExpertiseType.Granary, expertise.firstAcquiredExpertise);
            // A click on it shows its page.
            Play.Run("click " + Play.PathOf(building.transform));
            Assert.Contains("SelectExpertisePage/tierHeaderText: \"TIER 1\"", Play.Run("show UI/SelectPopup"));

            // The first tier lets the level rise; at level 2 the next tier's cost is taken on and built.
            Play.Run("key F4");
            Play.Until(() => expertise.GetLevel(ExpertiseType.Granary) == 2, 6000);
            Play.Until(() => building.CurrentTier == 2, 9000);
            Assert.Equal(0, EngineHost.ErrorCount);
        }

        [Fact]
        public void ACityFaithfulLongEnoughWithResourcesInAbundanceErectsItsMonument()
        {
            City city = Play.NewGame().cities[0];
            CityMonument monument = city.cProps.monument;
            Assert.False(monument.BuildIsPossible);
            // Faithful for the ages the monument asks, and stores full (the developer key F4).
            city.cProps.faith.ChangeCurrentFaithUnits(Values.cityFaith.maximumFaithUnits);
            EngineHost.Wire(monument, "faithfulAges", (int)EngineHost.Read(monument, "agesRequired"));
            Play.Run("key F4");
            Assert.True(monument.BuildIsPossible);

            Play.Until(() => monument.IsErected, 6000);
            Assert.Equal(MonumentTier.One, monument.Tier);
            Assert.Equal((int)monument.Type, monument.MonumentObject.monumentTypeIndex);
            Assert.Equal(monument.centerTile.point, monument.MonumentObject.transform.position);
            Play.Run("click " + Play.PathOf(monument.MonumentObject.transform));
            Assert.NotNull(GameObject.Find("UI/SelectPopup/SelectMonumentPage"));

            // Faith that falls below the hate threshold, as when the god stays away, is told on the board.
            Object.FindObjectOfType<GlobalFaith>().AwardFaithToAllCitites(-Values.cityFaith.maximumFaithUnits);
            Play.Click("UI/BulletinBoard/Messages");
            Assert.Contains("BULLETIN_MSG_LOWFAITH_TITLE", Play.Run("show UI/BulletinBoard/List"));
            Assert.Equal(0, EngineHost.ErrorCount);
        }

        [Fact]
        public void ExpertisesAtTheirFirstLevelBeforeAnyBuildingTierAreBothAcquiredWithoutAHighestYet()
        {
            City city = Play.NewGame().cities[0];
            CityExpertise expertise = city.cProps.expertise;
            // Construction and mining at their first level (values.txt: 3 and 50), then the granary's food (F4).
            expertise.OnConstructionComplete(3);
            city.cProps.storage.GainedMiningMaterial(50);
            Assert.True(expertise.HasAcquiredBothExpertise);
            Assert.Null(expertise.GetHighestLevelExpertise());
            Play.Run("key F4");
            Assert.Equal(1, expertise.GetLevel(ExpertiseType.Granary));
            Assert.True(expertise.HasAcquiredBothExpertise);
        }
    }
}
