/*
 * Starts a run from the menu, begins a new game and checks that the world has islands and one city
 * with followers. It then runs 3000 frames and expects time and work to have moved on. Last, it
 * marks a tile's vertex colour by hand and checks that the island's colour update overwrites it
 * twice in a row.
 */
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

            // NewGame starts afresh again, so the menu check above belongs to a separate run.
            Map map = Play.NewGame();

            Assert.NotEmpty(global::World.GetInstance().islands);
            City city = map.cities.Single();
            Assert.NotEmpty(city.followers);
            int ages = GameTime.GetInstance().totalAges;
            int farms = map.farms.Count;

            EngineHost.RunFrames(3000);

            Assert.True(GameTime.GetInstance().totalAges >= ages + 5);
            // Either sign of life passes: a farm more than before, or any follower with a task
            // other than Unassigned.
            Assert.True(map.farms.Count > farms || city.followers.Any(f => f.agent.GetLastMainActionType() != Sylatro.Task.Unassigned));

            // A changed tile is coloured again each time the island updates its colours, also after a batch small enough to finish at once.
            Tile tile = city.centerTile;
            Mesh mesh = city.island.meshes[tile.meshIndex];
            city.island.colors.UpdateAllTilesNow();
            for (int i = 0; i < 2; i++)
            {
                Color32[] colors = mesh.colors32;
                // The alpha of 4 marks the vertex, so the assertion sees whether the update
                // coloured it again; the second pass checks the same after one update has already
                // run.
                colors[tile.vertexIndex] = new Color32(1, 2, 3, 4);
                mesh.colors32 = colors;
                city.island.SetDirty(tile);
                city.island.colors.UpdateTiles(); // as the island's frame does
                Assert.NotEqual(4, mesh.colors32[tile.vertexIndex].a);
            }
        }
    }
}
