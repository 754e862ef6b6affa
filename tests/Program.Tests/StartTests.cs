using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGameFromTheMenuGrowsAWorldThatLivesOn()
        {
            Play.Start();
            Assert.NotNull(GameObject.Find("Menu/Main/NewGame"));

            Map map = Play.NewGame();

            Assert.NotEmpty(global::World.GetInstance().islands);
            City city = map.cities.Single();
            Assert.NotEmpty(city.followers);
            int ages = GameTime.GetInstance().totalAges;
            int farms = map.farms.Count;

            EngineHost.RunFrames(3000);

            Assert.True(GameTime.GetInstance().totalAges >= ages + 5);
            Assert.True(map.farms.Count > farms || city.followers.Any(f => f.agent.GetLastMainActionType() != Sylatro.Task.Unassigned));
        }
    }
}
