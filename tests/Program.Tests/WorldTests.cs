/*
 * Checks a new game's world. NewWorld builds one game as an xUnit class fixture, so the tests in
 * WorldTests share its map and island list and must only read them. WorldTimeTests starts a fresh
 * game in every test, since each one runs time and changes followers. The checks cover where ores,
 * habitats, berry bushes and the first city are placed, and how tiles stay in step with their
 * island's arrays. They also cover the walkability and cost of sea, shore, river and mountain
 * tiles, grid distances and circles, land and sea paths, and how ageing, hunger, death, challenges
 * and city opinions follow time and events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>One new game, shared by tests that only read it.</summary>
    public class NewWorld
    {
        /// <summary>
        /// Field initialisers run in order, so the game exists before the island list is read.
        /// </summary>
        public readonly Map map = Play.NewGame();
        public readonly List<Island> islands = global::World.GetInstance().islands;
    }

    /// <summary>A new game's world as Map.Initialize and the island generators leave it, and the tile rules the game rests on.</summary>
    public class WorldTests : IClassFixture<NewWorld>
    {
        /// <summary>
        /// References shared by every test in the class, which must not change the world they point
        /// to.
        /// </summary>
        readonly Map map;
        readonly List<Island> islands;

        public WorldTests(NewWorld world)
        {
            map = world.map;
            islands = world.islands;
        }

        [Fact]
        public void NewGamePlacesOresAnimalsBerriesAndTheFirstCityOnValidGround()
        {
            var ores = map.metalOres.Concat(map.gemOres).Concat(map.goldOres).Concat(map.obsidianOres).ToList();
            Assert.NotEmpty(ores);
            foreach (Ore ore in ores)
            {
                // Each ore has its lode's type and lies wholly inside that lode, on walkable
                // main-land tiles.
                Assert.Equal(ore.lode.type, ore.oreType);
                Assert.All(ore.rectangleList, t => Assert.True(t.IsWalkable() && t.OnMainLand && ore.lode.tiles.Contains(t)));
                // No two ores on the same island have centres closer than tilesBetweenOres.
                Assert.DoesNotContain(ores, o => o != ore && o.centerTile.island == ore.centerTile.island && o.centerTile.RealDistance(ore.centerTile) < Values.map.tilesBetweenOres);
            }

            // Counts up to the Count value, so every animal type must have at least one habitat
            // with animals in it.
            for (var type = (AnimalType)0; type < AnimalType.Count; type++)
            {
                Assert.NotEmpty(map.GetHabitatsByAnimalType(type));
                foreach (Habitat habitat in map.GetHabitatsByAnimalType(type))
                {
                    var animals = new List<Animal>();
                    habitat.FillListWithInhabitants(animals);
                    Assert.NotEmpty(animals);
                    Assert.All(animals, a => Assert.True(a.centerTile.IsWalkable() && habitat.Tiles.Contains(a.centerTile)));
                    // Each AnimalType name is parsed as a Word, so every animal type needs a Word
                    // of the same name or Enum.Parse throws.
                    Assert.True(map.TileInRangeOfAnimalTypeByWord(habitat.centerTile, (Word)Enum.Parse(typeof(Word), type.ToString())));
                }
            }

            Assert.NotEmpty(map.berryBushes);
            // Bushes start fully grown with food, on walkable main-land biome tiles that are not
            // desert.
            Assert.All(map.berryBushes, b => Assert.True(b.IsFullyGrown && b.Food > 0 && b.centerTile.OnMainLand && b.centerTile.IsWalkable()
                && b.centerTile.isBiomeType && b.centerTile.type != Tile.Type.Desert));

            City city = map.cities.Single();
            Assert.Same(islands[0], city.island);
            Assert.Contains(city.centerTile, city.tiles);
            // City tiles can be walked on but not built on.
            Assert.All(city.tiles, t => Assert.True(t.IsCity() && t.IsWalkable() && !t.IsBuildable()));
            // The first city starts with as many followers as its cap allows.
            Assert.Equal(city.FollowerCap, city.followers.Count);
            // The map's follower list equals the city's in content and order, since this city owns
            // every follower.
            Assert.Equal(city.followers, map.followers);
            var hutTiles = city.followerDomain.GetHutCenterTiles().ToList();
            // Every follower is alive, belongs to this city and lives on a walkable tile at one of
            // its domain's hut centres.
            Assert.All(city.followers, f => Assert.True(f.IsAlive && f.homeCity == city && hutTiles.Contains(f.homeTile) && f.homeTile.IsWalkable()));
        }

        [Fact]
        public void GeneratedTilesKeepTheirIslandInStepAndWaterShapesCoastAndRivers()
        {
            foreach (Island island in islands)
            {
                // Each tile is also stored at its index in the island's tile, type and flag
                // arrays, and all of these must agree with the tile's own fields.
                Assert.All(island.tiles, t => Assert.True(t.island == island && island.tiles[t.index] == t
                    && island.tileTypes[t.index] == t.type && island.tileFlags[t.index] == t.flags));

                // The sea: below sea level, coast, not walkable; the shore: land typed as the sea's edge.
                var sea = island.tiles.Where(t => t.height <= Tile.Height.BelowSea).ToList();
                Assert.NotEmpty(sea);
                // A cost of -1 marks ground that can't be entered, as for the mountains below.
                Assert.All(sea, t => Assert.True(!t.IsWalkable() && t.GetCost() == -1 && TileHelpers.IsCoastOrBelowSea(t)));
                var shore = island.tiles.Where(t => t.type == Tile.Type.CoastSeaEdge).ToList();
                Assert.NotEmpty(shore);
                Assert.All(shore, t => Assert.True(t.height > Tile.Height.BelowSea && t.IsWalkable() && !t.IsBuildable()));

                // Rivers can be waded through at a cost; the mountain itself can't be walked on.
                var rivers = island.tiles.Where(t => t.HasFlagAny(Tile.Flag.River) && t.type != Tile.Type.Mountain).ToList();
                Assert.NotEmpty(rivers);
                // River tiles that are not mountain count as water, yet can be walked on at a cost
                // of 1.
                Assert.All(rivers, t => Assert.True(t.IsWater() && t.IsWalkable() && t.GetCost() == 1));
                Assert.All(island.tiles.Where(t => t.type == Tile.Type.Mountain), t => Assert.True(!t.IsWalkable() && t.GetCost() == -1));
                // Each island must keep at least one buildable tile.
                Assert.Contains(island.tiles, t => t.IsBuildable());
            }
        }

        [Fact]
        public void DistancesCountGridCellsAndCirclesKeepWithinTheirRadius()
        {
            Island island = islands[0];
            Tile center = map.cities[0].centerTile;
            // x ^ 1 flips the lowest bit, pairing x 10 with 11, so both triangles share the cell
            // column x >> 1.
            Tile twin = island.tiles2D[center.x ^ 1, center.y]; // the other triangle of the same cell
            // RealDistance counts whole cells, giving 0 for the twin, while TileHelpers.Distance
            // gives 1 for it.
            Assert.Equal(0, center.RealDistance(twin));
            Assert.Equal(1, TileHelpers.Distance(center, twin));
            Tile east = island.tiles2D[center.x + 6, center.y + 4];
            // RealDistance is the straight cell distance, the square root of 3 squared plus 4
            // squared, which is 5; Distance gives 10 for the same pair.
            Assert.Equal(5, center.RealDistance(east)); // 3 cells across, 4 down
            Assert.Equal(10, TileHelpers.Distance(center, east));

            var circle = island.FilledCircle(center, 5).ToList();
            Assert.Contains(twin, circle);
            Assert.Contains(east, circle);
            Assert.All(circle, t => Assert.True(t.RealDistance(center) <= 5));
            // x + 12 is 6 cells across, outside the radius of 5.
            Assert.DoesNotContain(island.tiles2D[center.x + 12, center.y], circle);
        }

        [Fact]
        public void PathsKeepToWalkableGroundAndReachNoOtherIsleOrMountain()
        {
            Island island = islands[0];
            Tile start = map.cities[0].centerTile;
            // The walkable main-land tile farthest from the city, so the path is long.
            Tile goal = island.tiles.Where(t => t.OnMainLand && t.IsWalkable()).OrderByDescending(t => t.RealDistance(start)).First();
            var path = new List<Point>();
            // FindPath fills the list, and a list with one point or none means no path was found,
            // which is why the message prints the distance.
            island.FindPath(start, goal, path);

            Assert.True(path.Count > 1, "no path, " + path.Count + " to " + start.RealDistance(goal));
            // The path starts at the city tile and ends at the goal.
            Assert.True(path[0] == start && path[path.Count - 1] == goal);
            for (int i = 0; i < path.Count; i++)
            {
                Assert.True(island.tiles2D[path[i].x, path[i].y].IsWalkable());
                // Each step moves at most one row and one cell column, x >> 1, so it goes between
                // triangles in the same or neighbouring cells.
                if (i > 0)
                    Assert.True(Math.Abs(path[i].y - path[i - 1].y) <= 1 && Math.Abs((path[i].x >> 1) - (path[i - 1].x >> 1)) <= 1);
            }

            Tile isle = island.tiles.First(t => !t.OnMainLand && t.IsWalkable());
            // Tiles on other isles and mountain tiles can't be reached by path.
            Assert.False(island.IsPathPossible(start, isle));
            Assert.False(island.IsPathPossible(start, island.tiles.First(t => t.type == Tile.Type.Mountain)));
        }

        [Fact]
        public void SeaPathGoesRoundAnIslandInTheWayAndOnlyThen()
        {
            Island from = islands[0];
            Island rock = islands[1];
            // The rock's centre in flat 2D coordinates, with its size used as the radius it must
            // be kept clear of.
            Vector2 center = rock.transform.localPosition.ToFlatV2();
            float size = rock.size;

            var path = new List<Vector2>();
            // Start and end lie 3 sizes left and right of the rock, both size / 4 above its
            // centre. The straight line between them passes inside the radius, so the path has to
            // bend.
            global::World.GetInstance().FindSeaPath(from, center + new Vector2(-3f * size, size / 4f), from, center + new Vector2(3f * size, size / 4f), path);
            Assert.True(path.Count > 2);
            // Every path point keeps at least one size away from the rock's centre.
            Assert.All(path, p => Assert.True(Vector2.Distance(p, center) >= size));
            // The endpoints lie above the centre, so the path bends round the upper side.
            Assert.All(path.Skip(1).Take(path.Count - 2), p => Assert.True(p.y > center.y)); // round the nearer side

            path.Clear();
            // The end lies at -1.5 sizes, before the rock's edge at -1 size, so only the start and
            // end points are returned.
            global::World.GetInstance().FindSeaPath(from, center + new Vector2(-3f * size, size / 4f), from, center + new Vector2(-1.5f * size, size / 4f), path);
            Assert.Equal(2, path.Count); // the rock lies on the line further on, not on the way
        }
    }

    /// <summary>Game time as Map forwards it to cities and followers, and what the calendar and the cities make of it; a fresh game each.</summary>
    public class WorldTimeTests
    {
        [Fact]
        public void AnAgeAgesEveryFollowerAndAHungryOneEats()
        {
            Map map = Play.NewGame();
            GameTime time = GameTime.GetInstance();
            Follower eater = map.followers[0];
            // A snapshot of every follower's age before the age passes.
            var ages = map.followers.ToDictionary(f => f, f => f.age);
            // Hunger just below its maximum and plenty of food in hand, so this follower should
            // eat before the age ends.
            eater.hunger = eater.hungerMax - 1f;
            eater.food = 500f;
            int totalAges = time.totalAges;

            // Runs until the age counter moves on, with a limit of 400.
            Play.Until(() => time.totalAges > totalAges, 400);

            Assert.All(ages, pair => Assert.Equal(pair.Value + 1, pair.Key.age));
            // For example, hungerMax 10 and foodPerHunger 2 give a meal of 18, so food must drop
            // below 491.
            float meal = (eater.hungerMax - 1f) * Values.follower.foodPerHunger; // at least, a few berries picked meanwhile aside
            Assert.True(eater.hunger < eater.hungerLevel && eater.food < 500f - meal / 2f);
        }

        [Fact]
        public void AFollowerPastItsAgeDiesOfOldAgeWhenAnAgePasses()
        {
            Map map = Play.NewGame();
            GameTime time = GameTime.GetInstance();
            Follower old = map.followers[0];
            Follower young = map.followers[1];
            // Setting the age to maxAge makes the next passing age fatal.
            old.age = old.maxAge;
            int totalAges = time.totalAges;

            Play.Until(() => time.totalAges > totalAges, 400);

            Assert.False(old.IsAlive);
            Assert.Equal(CauseOfDeath.OldAge, old.causeOfDeath);
            Assert.True(young.IsAlive);
        }

        [Fact]
        public void AStarvingFollowerDiesLeavesItsCityAndIsCounted()
        {
            Map map = Play.NewGame();
            GameTime time = GameTime.GetInstance();
            City city = map.cities[0];
            Follower starving = city.followers[0];
            Play.Until(() => time.timeUnits == time.timeUnitsPerAge - 1, 400); // the last time unit of an age
            // Clears its orders and its food, gives it full hunger and empties the city's storage,
            // so it has nothing to eat.
            starving.agent.CancelAllOrders();
            starving.food = 0f;
            starving.hunger = starving.hungerMax;
            city.cProps.storage.RemoveFood(city.cProps.storage.storageFood);
            // The error count before the death, compared after it.
            int errors = EngineHost.ErrorCount;

            Play.Until(() => !city.followers.Contains(starving), 200);
            // Runs 60 more frames before the error count is compared.
            EngineHost.RunFrames(60); // the rest of the time unit

            Assert.Equal(errors, EngineHost.ErrorCount); // the death was dealt with to the end
            Assert.Equal(CauseOfDeath.NoFood, starving.causeOfDeath);
            Assert.DoesNotContain(starving, map.followers);
            List<DeathQueue.DeadFollower> dead = null;
            int tail = 0;
            DeathQueue.DeathCounts counts = null;
            // InitializeData fills the ref arguments, and the counts by cause must show one death
            // in all, from NoFood.
            DeathQueueSaveData.instance.InitializeData(ref dead, ref tail, ref counts);
            Assert.Equal(1, counts.byCause[CauseOfDeath.NoFood]);
            Assert.Equal(1, counts.byCause.Values.Sum());

            // One who starves with a little food in the city's storage eats it and lives on.
            Follower hungry = city.followers[0];
            // Waits for the next age to begin and then for its last time unit, repeating the setup
            // with another follower.
            Play.Until(() => time.timeUnits == 0, 400);
            Play.Until(() => time.timeUnits == time.timeUnitsPerAge - 1, 400);
            hungry.agent.CancelAllOrders();
            hungry.food = 0f;
            hungry.hunger = hungry.hungerMax;
            city.cProps.storage.storageFood = 10f; // less than a meal
            int ages = time.totalAges;
            Play.Until(() => time.totalAges > ages, 400);
            Assert.True(hungry.IsAlive);
            // Hunger fell below its maximum, so this follower ate.
            Assert.True(hungry.hunger < hungry.hungerMax);
        }

        [Fact]
        public void ACityOfOldFollowersGetsAnOldAgeChallengeThatCompletesOnceOneIsYoung()
        {
            Map map = Play.NewGame();
            var challenges = UnityEngine.Object.FindObjectOfType<ChallengeSystem>();
            City city = map.cities[0];
            // Every follower is set 2 ages past its retirement age.
            foreach (Follower follower in city.followers)
                follower.age = follower.retirementAge + 2;

            challenges.PeriodUpdate(); // as the calendar turns a period (50 ages, longer than a test should run)
            Challenge challenge = challenges.GetChallengeListByPeriod(CalendarProgressionSystem.instance.CurrentPeriod)
                .Single(c => c.city == city && c.challengeType == Challenge.ChallengeType.OldAge);
            Assert.False(challenge.completed);

            // A single follower under retirement age is enough to complete the challenge at the
            // next PeriodUpdate.
            city.followers[0].age = city.followers[0].retirementAge - 10;
            challenges.PeriodUpdate();
            Assert.True(challenge.completed);
        }

        [Fact]
        public void OpinionsBetweenTwoCitiesTurnWithWhatTheyDoAndKeepInBounds()
        {
            Map map = Play.NewGame();
            City ours = map.cities[0];
            // A city location on the second island, used for the other city.
            var location = map.world.islands[1].FindCityLocation().value;
            City theirs = map.CreateCity(map.world.islands[1], location._1, location._2.ToList(), map.CreateFollowerDomain(location._1));
            CityOpinion opinion = ours.cityRelations.GetOpinionByCity(theirs);
            // The other city's feeling, kept to show it doesn't change below.
            CityFeelings theirFeeling = theirs.cityRelations.GetOpinionByCity(ours).GetCurrentFeeling();

            for (int i = 0; i < 4; i++)
                ours.cityRelations.ChangeOpinionOfCity(theirs, OpinionAffectedBy.WagedWarOnUs); // -200 in all
            // Four war events at -50 each reach the floor of -100, which is hate.
            Assert.Equal(CityFeelings.Hate, opinion.GetCurrentFeeling());
            var hostile = new List<City>();
            ours.cityRelations.GetAllHostileCities(hostile);
            Assert.Equal(new[] { theirs }, hostile);
            // The historic modifier keeps the full sum, four times the war modifier, even though
            // the opinion is held at the floor.
            Assert.Equal(4 * Values.diplomacy.warVictimOpinionModifier, opinion.historicOpinionModifiers[OpinionAffectedBy.WagedWarOnUs]);
            // The recent history records the war change.
            Assert.Equal(OpinionAffectedBy.WagedWarOnUs, opinion.RecentHistoryChanges[0].type);
            Assert.Equal(theirFeeling, theirs.cityRelations.GetOpinionByCity(ours).GetCurrentFeeling()); // one side's view

            for (int i = 0; i < 4; i++)
                ours.cityRelations.ChangeOpinionOfCity(theirs, OpinionAffectedBy.StopWarCommandment); // +80 from the floor of -100
            // +20 each from -100 brings the opinion to -20, which is indifference.
            Assert.Equal(CityFeelings.Indifference, opinion.GetCurrentFeeling());
            for (int i = 0; i < 4; i++)
                ours.cityRelations.ChangeOpinionOfCity(theirs, OpinionAffectedBy.StopWarCommandment);
            // Another +80 brings it to 60, which is love.
            Assert.Equal(CityFeelings.Love, opinion.GetCurrentFeeling());
            var friends = new List<City>();
            ours.cityRelations.GetAllFriendlyCities(friends);
            // The friendly list holds only the other city.
            Assert.Equal(new[] { theirs }, friends);
        }
    }
}
