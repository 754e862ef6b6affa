/*
 * Goes through the point flow in the UI. A completed task puts a badge on the Teachings menu and
 * is collected from its row. The points it pays are spent in the book window, opened and closed
 * with T, through a confirmation dialog. After a save and load, the book still shows the unlock
 * and the point balance.
 */
using System.Linq;
using TechTree;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    public class TechTreeWindowTests
    {
        private const string Book = "UI/BookOfLearning/Window/";
        // The first tree's first node: its minor insight (the follower tree's fertility).
        private const string Unlock = Book + "Scroll/Content/Tree(Clone)/Nodes/Layout(Clone)/MinorInsight(Clone)/Unlock";

        private static string Text(string path)
        {
            // If no object is found at the path, the test fails with a null reference.
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        [Fact]
        public void ACollectedTaskPaysPointsThatUnlockATechInTheBook()
        {
            City city = Play.NewGame().cities[0];
            TechTreeManager manager = Object.FindObjectOfType<TechTreeManager>();
            Tech fertility = manager.TechTrees.First().techNodes[0].techs.Single(t => t.bonus == TechBonusID.FertilityIncrease);
            Task newLife = manager.Tasks.Single(t => t.TaskType == TaskType.Spiritual && t.Difficulty == TaskDifficulty.Permanent);
            for (int i = 0; i < newLife.Goal; i++)
            {
                city.SpawnChild(city.followers[0]);
            }
            // The badge counts one task that is complete but not yet collected.
            Assert.Equal("1", Text("UI/Menubar/Teachings/Notifier/Badge/Count"));

            // Without points the book refuses the tech.
            Play.Run("key T");
            Assert.Equal("0", Text(Book + "TechPoints"));
            Play.Click(Unlock);
            // With 0 points, clicking Unlock opens no dialog.
            Assert.Null(GameObject.Find(Book + "UnlockDialog"));
            Play.Run("key T");

            Play.Click("UI/Menubar/Teachings");
            Play.Click("UI/Teachings/Tabs/Spiritual");
            string row = "UI/Teachings/Scroll/Content/Spiritual/Current/TaskUI(Clone)";
            Assert.Equal("New life", Text(row + "/Title"));
            Play.Click(row + "/Collect");
            Assert.NotNull(GameObject.Find("UI/Teachings/Scroll/Content/Spiritual/Collected/TaskUI(Clone)"));
            // The label shows the collected points over 8.
            Assert.Equal(newLife.PointReward + "/8", Text("UI/Teachings/Points"));
            Play.Click("UI/Menubar/Teachings");

            Play.Run("key T");
            Assert.Equal(newLife.PointReward.ToString(), Text(Book + "TechPoints"));
            Play.Click(Unlock);
            // Yes confirms the unlock and costs one point.
            Play.Click(Book + "UnlockDialog/Yes");
            Assert.True(fertility.IsUnlocked);
            Assert.Equal((newLife.PointReward - 1).ToString(), Text(Book + "TechPoints"));
            // The unlocked insight is listed under the active insights by its display name.
            Assert.Equal("Fertility Increase", Text(Book + "ActiveInsights/ActiveInsight(Clone)/Name"));

            SaveTests.SaveAndContinue();
            manager = Object.FindObjectOfType<TechTreeManager>();
            Assert.True(manager.TechTrees.First().techNodes[0].techs.Single(t => t.bonus == TechBonusID.FertilityIncrease).IsUnlocked);
            Play.Run("key T");
            Assert.Equal((newLife.PointReward - 1).ToString(), Text(Book + "TechPoints"));
            Assert.Equal("Fertility Increase", Text(Book + "ActiveInsights/ActiveInsight(Clone)/Name"));
        }
    }
}
