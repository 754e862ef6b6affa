/*
 * Tests that give a follower a task queue and read back the orders its agent queued, plus deaths
 * that meet in one time unit. Queue builds a TaskQueue in falling priority with the rest vetoed;
 * AddOrders hands it, through reflection, to OrderBuilder.AddOrders; Orders reads the agent's
 * private order queue. Each test starts from Play.NewGame, and most first cancel the follower's
 * orders and fill its stamina, so only the state the test sets decides the outcome.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sylatro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>A deciding follower's task queue turned into orders (FollowerDecide, OrderBuilder.AddOrders), and a follower's death, each test on a fresh game.</summary>
    public class FollowerTests
    {
        [Fact]
        public void HungryFollowerNearRipeBerriesGoesToPickThem()
        {
            Map map = Play.NewGame();
            City city = map.cities[0];
            Follower follower = city.followers[0];
            Tile hut = follower.homeHut.centerTile;
            // A tile 3 to 6 tiles from the hut, buildable, free of flags and claims, and reachable
            // by path from the hut, so the bush set there can be walked to; First throws if no
            // tile fits.
            Tile spot = hut.island.FilledCircle(hut, 6).First(t => t.RealDistance(hut) >= 3 && t.IsBuildable() && !t.HasAnyFlag() && !t.isClaimed && hut.island.IsPathPossible(hut, t));
            BerryBush bush = PrefabHelper.Spawn(map.berryBushPrefab, spot.point, Quaternion.identity, map.berryBushFolder);
            bush.Initialize(spot);
            bush.SetToFullyGrown();
            map.AddBerryBush(bush);
            // No orders, full stamina, no food of its own and an empty city store leave starving
            // as the reason to act.
            follower.agent.CancelAllOrders();
            follower.SetStamina(follower.MaxStamina);
            follower.food = 0f;
            city.cProps.storage.RemoveFood(city.cProps.storage.storageFood);

            var decide = Action.Create<Sylatro.Actions.FollowerDecide>();
            // Init on the follower's agent runs the decision at once and queues its orders before
            // returning Success.
            Assert.Equal(Action.Status.Success, decide.Init(Action.Status.Success, null, follower.agent));

            List<FollowerOrder> orders = Orders(follower.agent);
            FollowerOrder pick = orders.Single(o => o.actionType == Task.PickBerries);
            Assert.Equal(FollowerOrder.Reason.FoodStarve, pick.reason);
            var picked = (BerryBush)pick.claim;
            // The claimed bush must be ripe and within the berry range of the hut.
            Assert.True(picked.isClaimed && picked.Food > 0 && TileHelpers.Distance(picked.centerTile, hut) < Values.berries.maxRangeFromBush);
            Assert.DoesNotContain(orders, o => o.actionType == Task.Farm); // the top food task, but the city has no farm
            Assert.Equal(Task.Rest, orders.Last().actionType); // then home to rest and decide again

            int berries = picked.Food;
            Play.Until(() => picked.Food < berries, 4000);
        }

        [Fact]
        public void TaskWithoutTargetIsSkippedAndTheNextTried()
        {
            Map map = Play.NewGame();
            Follower follower = map.cities[0].followers[0];
            follower.agent.CancelAllOrders();
            follower.SetStamina(follower.MaxStamina);
            foreach (BerryBush bush in map.berryBushes)
                bush.isClaimed = true; // every bush taken by someone else

            // Priorities 3, 2 and 1: farming finds no farm, and every bush is claimed, so only
            // doNothing becomes orders, with two Rest orders after it; AddOrders returns 1, a
            // count of tasks rather than orders.
            TaskQueue tasks = Queue(t => t.farm, t => t.pickBerries, t => t.doNothing);
            Assert.Equal(1, AddOrders(tasks, follower));
            Assert.Equal(new[] { Task.DoNothing, Task.Rest, Task.Rest }, Orders(follower.agent).Select(o => o.actionType));

            follower.agent.CancelAllOrders();
            // With no task able to find a target, nothing is queued and the count is 0.
            Assert.Equal(0, AddOrders(Queue(t => t.farm, t => t.pickBerries), follower));
            Assert.Equal(0, follower.agent.orderCount); // no walk home either
        }

        [Fact]
        public void MoveWithoutMetalOrStaminaIsOnlyWishedAndWithBothFoundsACityAndEndsThePlan()
        {
            Map map = Play.NewGame();
            City city = map.cities[0];
            Follower follower = city.followers[0];
            follower.agent.CancelAllOrders();
            follower.SetStamina(follower.MaxStamina);
            CityStorage storage = city.cProps.storage;
            // All metal taken, so moving can only leave the WantBuildCityNoMetal thought and fall
            // through to doNothing.
            storage.TakeResource(storage.totalMetal, Resource.Metal);

            Assert.Equal(1, AddOrders(Queue(t => t.move, t => t.doNothing), follower));
            Assert.True(follower.thoughtCollection.IsThoughtTriggered(ThoughtTrigger.WantBuildCityNoMetal));
            Assert.Equal(Task.DoNothing, Orders(follower.agent)[0].actionType);

            follower.agent.CancelAllOrders();
            // Metal enough for one city's cost, rounded up.
            storage.AddResource(Mathf.CeilToInt(Values.follower.cityMetalCost), Resource.Metal);
            int upcoming = map.upcomingCities;
            follower.SetStamina(0f); // too tired to walk to the new city's place
            Assert.Equal(1, AddOrders(Queue(t => t.move, t => t.doNothing), follower));
            Assert.Equal(Task.DoNothing, Orders(follower.agent)[0].actionType);

            follower.agent.CancelAllOrders();
            follower.SetStamina(follower.MaxStamina);

            // With metal and stamina, the move claims the new city's ground, raises the upcoming
            // city count by one and leaves no doNothing after it.
            Assert.Equal(1, AddOrders(Queue(t => t.move, t => t.doNothing), follower));
            Assert.False(follower.thoughtCollection.IsThoughtTriggered(ThoughtTrigger.WantBuildCityNoMetal));
            FollowerOrder found = Orders(follower.agent)[0];
            Assert.Equal(Task.Move, found.actionType);
            Assert.True(found.claim.isClaimed); // the new city's ground
            Assert.DoesNotContain(Orders(follower.agent), o => o.actionType == Task.DoNothing);
            Assert.Equal(upcoming + 1, map.upcomingCities);
        }

        [Fact]
        public void AFollowerMurderedAndReachedByARaiderInTheSameTimeUnitDiesOnce()
        {
            Map map = Play.NewGame();
            City city = map.cities[0];
            Follower parent = city.followers[0];
            ChildData grown = city.SpawnChild(parent), young = city.SpawnChild(parent);
            parent.children.Add(grown);
            parent.children.Add(young);
            // Only the grown child is old enough to move out; it takes the parent's home, and the
            // young one becomes its child.
            grown.myAge = city.GetChildMoveOutAge;
            Tile home = parent.homeTile;
            int followers = city.followers.Count, deathHuts = city.deathHuts.Count;
            // A war's raider at its kill, as War.GenerateKillFollowerOrder orders it.
            SimpleFollower raider = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, home.point, Quaternion.identity, city.transform);
            raider.Init(SimpleFollower.Model.Warrior, city, home, home.island);
            var raid = Action.Create<Sylatro.Actions.SimpleKillFollower>().Set(false, city, parent, CauseOfDeath.KilledByWar);
            // Running: the raider has yet to strike.
            Assert.Equal(Action.Status.Running, raid.Init(Action.Status.Success, null, raider.agent));

            parent.Kill(CauseOfDeath.KilledByFollower, city.followers[1]);
            // The parent is already dead when the raid's kill lands; Update still ends in Success,
            // and the counts below show one death: one new death hut and the same number of
            // followers, the grown child in the parent's place.
            Assert.Equal(Action.Status.Success, raid.Update());
            Play.Until(() => city.deadFollowers.Count == 0);

            Assert.Equal(deathHuts + 1, city.deathHuts.Count);
            Assert.Equal(followers, city.followers.Count);
            Follower heir = city.followers.Single(f => f.homeTile == home);
            Assert.Same(young, heir.children.Single());
            Assert.True(heir.homeHut);
            // The first cause of death stands.
            Assert.Equal(CauseOfDeath.KilledByFollower, parent.causeOfDeath);

            // A cannibal's meal, the victim half hungry: it takes no more hunger than it was weighed against.
            Follower eater = city.followers.First(f => f != heir), victim = heir;
            // Just under half hunger, so the victim weighs as one meal of cannibalFood.
            victim.hunger = victim.hungerMax / 2 - 0.01f;
            eater.hunger = Values.follower.cannibalFood + 5f;
            var meal = Action.Create<Sylatro.Actions.EatFollower>().Set(true, victim);
            Assert.Equal(Action.Status.Running, meal.Init(Action.Status.Success, null, eater.agent));
            // Hunger taken is exactly cannibalFood: (cannibalFood + 5) - cannibalFood = 5.
            Assert.Equal(5f, eater.hunger, 3);
            Assert.False(victim.IsAlive);
        }

        [Fact]
        public void AHutBuilderThatDiesOnTheWayLeavesTheHutToAnother()
        {
            Map map = Play.NewGame();
            City city = map.cities[0];
            Follower builder = city.followers[0];
            builder.agent.CancelAllOrders();
            builder.SetStamina(builder.MaxStamina);
            city.canBuildHut = true; // as a hut unlock sets it
            int cap = city.FollowerCap;

            Assert.Equal(1, AddOrders(Queue(t => t.buildHut), builder));
            // Claiming the hut turns canBuildHut off, so no second builder is sent.
            Assert.False(city.canBuildHut); // one builder per hut
            builder.Kill(CauseOfDeath.KilledByLion); // on the way to the site
            city.RemoveDeadFollowers(); // as the city's next time unit does
            Assert.Equal(0, EngineHost.ErrorCount);
            // Removing the dead builder turns canBuildHut back on, leaving the hut to another
            // follower.
            Assert.True(city.canBuildHut);

            Play.Run("key Alpha3");
            // The cap rises once another follower has built the hut.
            Play.Until(() => city.FollowerCap > cap, 6000);
            Assert.Equal(0, EngineHost.ErrorCount);
        }

        /// <summary>The tasks given, in falling priority, the rest vetoed, as FollowerDecide leaves a queue.</summary>
        static TaskQueue Queue(params System.Func<TaskQueue, PotentialTask>[] tasks)
        {
            var queue = new TaskQueue();
            for (int i = 0; i < tasks.Length; i++)
                tasks[i](queue).AddPriority(tasks.Length - i, FollowerOrder.Reason.Default);
            foreach (PotentialTask task in queue.allTasks)
                task.veto = task.priority <= 0f;
            return queue;
        }

        static int AddOrders(TaskQueue tasks, Follower follower)
        {
            // OrderBuilder is found by name in TaskQueue's assembly; AddOrders is invoked with no
            // instance, so it is static.
            MethodInfo addOrders = typeof(TaskQueue).Assembly.GetType("Sylatro.OrderBuilder").GetMethod("AddOrders");
            return (int)addOrders.Invoke(null, new object[] { tasks, follower.agent, follower });
        }

        static List<FollowerOrder> Orders(Agent agent)
        {
            // orderQueue is private; read as IEnumerable, it is copied into a list of
            // FollowerOrder in queue order.
            var queue = (IEnumerable)typeof(Agent).GetField("orderQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(agent);
            return queue.Cast<FollowerOrder>().ToList();
        }
    }
}
