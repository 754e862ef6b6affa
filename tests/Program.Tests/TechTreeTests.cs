/*
 * Checks the tech trees against the task system. Tasks pay tech points only once they are both
 * complete and collected. Points unlock only techs whose parent is unlocked, and each first-node
 * choice locks its siblings. A FaithIncrease insight scales the faith cities are awarded, and
 * trees, points and task progress come back from a save. The helpers find the two permanent tasks
 * by category and difficulty, Births adds followers born, and every test starts a new game and
 * reads the TechTreeManager from the scene.
 */
using System.Collections.Generic;
using System.Linq;
using TechTree;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    public class TechTreeTests
    {
        private static TechTreeManager Manager()
        {
            // Called again after a load instead of keeping the manager found before it.
            return Object.FindObjectOfType<TechTreeManager>();
        }

        // The task that counts the followers born (the permanent spiritual one, goal 5).
        private static Task NewLife(TechTreeManager manager)
        {
            // Single fails the test if there is no such task or more than one.
            return manager.Tasks.Single(t => t.TaskType == TaskType.Spiritual && t.Difficulty == TaskDifficulty.Permanent);
        }

        // The ascendance task that counts the tasks completed in the other categories.
        private static Task Teachings(TechTreeManager manager)
        {
            return manager.Tasks.Single(t => t.TaskType == TaskType.Ascendance && t.Difficulty == TaskDifficulty.Permanent);
        }

        private static void Births(City city, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each call spawns one child of the first follower, counting one birth towards the
                // New Life task.
                city.SpawnChild(city.followers[0]);
            }
        }

        [Fact]
        public void CompletedTasksPayPointsThatUnlockOnlyReachableTechs()
        {
            City city = Play.NewGame().cities[0];
            TechTreeManager manager = Manager();
            // A new game has two trees, and the next check ties their total node count to the sum
            // of all task rewards.
            Assert.Equal(2, manager.TechTrees.Count());
            // All the tasks together pay one point for each node of the trees.
            Assert.Equal(manager.TechTrees.Sum(t => t.IndexCount), manager.Tasks.Sum(t => t.PointReward));

            Task newLife = NewLife(manager);
            // Collecting before the task is complete pays nothing, as the next check's 0 points
            // shows.
            manager.CollectTechPointsFromCompletedTask(newLife);
            Assert.Equal(0, manager.TechPoints.Value.value);
            Births(city, newLife.Goal);
            Assert.True(newLife.Completed.Value);
            // Completing New Life moves the ascendance task on by one completed task.
            Assert.Equal(1, Teachings(manager).Progress.Value);
            manager.CollectTechPointsFromCompletedTask(newLife);
            // Collected once complete, the task pays its full reward.
            Assert.Equal(newLife.PointReward, manager.TechPoints.Value.value);

            // A first-node tech without a bonus and with an undiscovered word, so that unlocking
            // it can be seen to discover the word.
            Tech word = manager.TechTrees.SelectMany(t => t.techNodes[0].techs)
                .First(t => t.bonus == TechBonusID.None && !WordDiscovery.instance.IsWordDiscovered(t.word));
            Tree tree = manager.TechTrees.Single(t => t.techNodes[0].techs.Contains(word));
            // A second-node tech can't be unlocked before its parent, so the call below changes
            // nothing and spends no point.
            Tech later = tree.techNodes[1].techs[0];
            Assert.False(later.IsUnlockable);
            tree.UnlockTech(later);
            Assert.False(later.IsUnlocked);
            Assert.Equal(newLife.PointReward, manager.TechPoints.Value.value);

            // Unlocking costs exactly one point.
            tree.UnlockTech(word);
            Assert.True(word.IsUnlocked);
            Assert.Equal(newLife.PointReward - 1, manager.TechPoints.Value.value);
            Assert.True(WordDiscovery.instance.IsWordDiscovered(word.word));
            // Once one first-node tech is unlocked, its siblings are no longer unlockable.
            Assert.All(tree.techNodes[0].techs.Where(t => t != word), t => Assert.False(t.IsUnlockable));
            // In the second node only the unlocked tech's children become unlockable. The next
            // check makes sure at least one tech there is not a child, so the rule is really
            // tested.
            Assert.All(tree.techNodes[1].techs, t => Assert.Equal(word.children.Contains(t), t.IsUnlockable));
            Assert.Contains(tree.techNodes[1].techs, t => !t.IsUnlockable);
        }

        [Fact]
        public void AnUnlockedInsightRaisesTheFaithThatCitiesGain()
        {
            City city = Play.NewGame().cities[0];
            TechTreeManager manager = Manager();
            GlobalFaith faith = Object.FindObjectOfType<GlobalFaith>();
            // The tree that holds the FaithIncrease tech, and the index of its node.
            Tree tree = manager.TechTrees.Single(t => t.techNodes.Any(n => n.techs.Any(x => x.bonus == TechBonusID.FaithIncrease)));
            int node = tree.techNodes.FindIndex(n => n.techs.Any(x => x.bonus == TechBonusID.FaithIncrease));
            // The way to the insight, from the first node on.
            List<Tech> path = new List<Tech> { tree.techNodes[node].techs.Single(x => x.bonus == TechBonusID.FaithIncrease) };
            // Walks back to node 0, each time putting a parent of the path's current first tech in
            // front; for example, node 2 gives a path of three techs.
            for (int i = node - 1; i >= 0; i--)
            {
                path.Insert(0, tree.techNodes[i].techs.First(p => p.children.Contains(path[0])));
            }

            // The same pair of awards is repeated after the unlock, so the two faith readings
            // differ only by the bonus.
            faith.AwardFaithToAllCitites(-100f);
            faith.AwardFaithToAllCitites(5f);
            float without = city.cProps.faith.CurrentFaithUnits;

            // Exactly one point for each tech on the path, so the balance ends at 0.
            manager.ModifyPoints(path.Count);
            path.ForEach(tree.UnlockTech);
            Assert.All(path, t => Assert.True(t.IsUnlocked));
            Assert.Equal(0, manager.TechPoints.Value.value);
            // A minor insight's base, and its increase for each tier before its own (values.txt: 0.1, 0.05).
            Assert.Equal(0.1f + 0.05f * node, TechBonus.GetBonus(TechBonusID.FaithIncrease), 3);

            faith.AwardFaithToAllCitites(-100f);
            faith.AwardFaithToAllCitites(5f);
            // The +5 award is raised by 5 times the bonus; for example, at node 1 the bonus is
            // 0.15 and the city gains 0.75 more units.
            Assert.Equal(without + 5f * TechBonus.GetBonus(TechBonusID.FaithIncrease), city.cProps.faith.CurrentFaithUnits, 3);
        }

        [Fact]
        public void TheTreesPointsAndTasksComeBackFromASave()
        {
            City city = Play.NewGame().cities[0];
            TechTreeManager manager = Manager();
            Tree tree = manager.TechTrees.First();
            // Two points: one is spent now, and one is kept to check the saved balance.
            manager.ModifyPoints(2);
            Tech unlocked = tree.techNodes[0].techs[0];
            tree.UnlockTech(unlocked);
            Births(city, 2);
            // A snapshot of every tech's bonus, word and unlock state in tree order, to compare
            // after the load.
            string[] techs = manager.TechTrees.SelectMany(t => t.techNodes).SelectMany(n => n.techs).Select(t => t.bonus + "/" + t.word + "/" + t.IsUnlocked).ToArray();

            // The city is taken again from the map that SaveAndContinue returns.
            city = SaveTests.SaveAndContinue().cities[0];

            manager = Manager();
            Assert.Equal(techs, manager.TechTrees.SelectMany(t => t.techNodes).SelectMany(n => n.techs).Select(t => t.bonus + "/" + t.word + "/" + t.IsUnlocked));
            Assert.Equal(1, manager.TechPoints.Value.value);
            Task newLife = NewLife(manager);
            // The two births made before the save are kept as progress.
            Assert.Equal(2, newLife.Progress.Value);

            // The loaded tree links its techs again, the loaded tasks listen again.
            tree = manager.TechTrees.First();
            // After the load, the unlocked tech's child takes the kept point and its sibling in
            // node 0 stays locked, so the parent links were rebuilt.
            Tech child = tree.techNodes[0].techs[0].children[0];
            Assert.False(tree.techNodes[0].techs[1].IsUnlockable);
            tree.UnlockTech(child);
            Assert.True(child.IsUnlocked);
            Assert.Equal(0, manager.TechPoints.Value.value);
            // The remaining births complete the task, so counting goes on from the saved 2.
            Births(city, newLife.Goal - 2);
            Assert.True(newLife.Completed.Value);
            Assert.Equal(1, Teachings(manager).Progress.Value);
        }
    }
}
