/*
 * Checks the game's value sets and the rules that read them. A custom game plays on changed copies
 * of the asset values, while a later plain new game uses the asset objects themselves. City faith
 * gives a feeling and a per-period influence income, with influence held between 0 and 100. A
 * commandment needs its influence cost and a filled tablet, and voted commandments move city faith
 * up, not at all or down. The last test follows the tutorial flags through the chronicler's room.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class ValuesTests
    {
        [Fact]
        public void CustomGameGrowsTheWorldFromItsNumbersOnCopiesAndAPlainNewGameFromTheAssets()
        {
            Play.Start();
            Play.Click("Menu/Main/CustomGame");
            // The hard island preset has one island; the antelope slider at its top gives the highest habitats.
            Play.Click("Menu/CustomGame/Difficulty/Island/Harder");
            Play.Click("Menu/CustomGame/Advanced");
            GameObject.Find("Menu/CustomGame/Sliders/Antelope").GetComponent<Slider>().value = 10f;
            Play.Click("Menu/CustomGame/Start");
            // Waits for the map to exist and the loading screen to close.
            Play.Until(() => Map.current != null && !LoadingScreen.isActive);

            IslandValues islandAsset = Player.Assets.Get<IslandValues>();
            AnimalValues antelopeAsset = Player.Assets.Animal("Antelope");
            Assert.Single(global::World.GetInstance().islands);
            Assert.Equal(1, Values.island.islandCount);
            // Values holds the custom numbers while the assets below keep 2 islands and habitats 2
            // to 3, so the custom game changed copies and left the assets alone.
            Assert.Equal(new[] { 4, 5 }, new[] { Values.antelopeValues.habitatsStart.min, Values.antelopeValues.habitatsStart.max });
            Assert.Equal(2, islandAsset.islandCount);
            Assert.Equal(new[] { 2, 3 }, new[] { antelopeAsset.habitatsStart.min, antelopeAsset.habitatsStart.max });

            // Back to the menu once the world is done, then a plain new game in the same run.
            GameInitializer.SwitchMenu();
            Play.Until(() => GameObject.Find("Menu/Main/NewGame") != null);
            Play.Click("Menu/Main/NewGame");
            Play.Until(() => Map.current != null && Map.current.cities.Count > 0);

            Assert.Equal(2, global::World.GetInstance().islands.Count);
            // Assert.Same: the plain game's Values point at the asset objects themselves again.
            Assert.Same(islandAsset, Values.island);
            Assert.Same(antelopeAsset, Values.antelopeValues);
        }

        [Fact]
        public void CityFaithGivesTheFeelingAndInfluenceRewardAndInfluenceIsClamped()
        {
            Map map = Play.NewGame();
            City city = map.cities.Single();
            CityFaith faith = city.cProps.faith;
            GodCurrency currency = GodCurrency.instance;
            // The reward checks below expect each PeriodUpdate to pay, and this guards that the
            // game starts on a period count divisible by periodsPerReward.
            Assert.Equal(0, GameTime.GetInstance().totalPeriods % Values.influenceValues.periodsPerReward);

            // Faith from the top down (so no trait bonus): love at 75 and up, hate below 40; a
            // reward period gives the city's influence (1, 0, -1) plus the base 3.
            var cases = new[] { (75f, FaithFeeling.Faithful, 4), (74f, FaithFeeling.Undecided, 3), (40f, FaithFeeling.Undecided, 3), (39f, FaithFeeling.Faithless, 2) };
            // Each case gives target faith units, the expected feeling and the expected influence
            // gain.
            foreach (var (units, feeling, gain) in cases)
            {
                // Moves faith to the target by adding the difference; for example, going from 74
                // to 40 adds -34.
                faith.ChangeCurrentFaithUnits(units - faith.CurrentFaithUnits, false);
                Assert.Equal(feeling, Values.FeelingFromCity(city));
                // Influence is reset to 50 before every period, so Faithful must give 54 and
                // Faithless 52.
                currency.SetCurrency(50, false);
                currency.PeriodUpdate();
                Assert.Equal(50 + gain, currency.CurrentInfluence);
            }

            currency.SetCurrency(1000, false);
            // Setting 1000 is held to the top of 100.
            Assert.Equal(100, currency.CurrentInfluence);
            currency.SpendCurrency(500, false);
            // Spending more than is held leaves 0, not a negative amount.
            Assert.Equal(0, currency.CurrentInfluence);
        }

        [Fact]
        public void ProclaimingNeedsTheCommandmentCostAndVotedCommandmentsMoveCityFaith()
        {
            Map map = Play.NewGame();
            CommandmentManager commandments = CommandmentManager.GetInstance();
            GodCurrency currency = GodCurrency.instance;

            TutorialFlags.Clear(TutorialFlags.Flag.CantAffordCommandment);
            currency.SetCurrency(2, false);
            // 2 is below the cost of 3, so the can't-afford flag is set and the influence stays at
            // 2.
            commandments.TryCreateCommandment();
            Assert.True(TutorialFlags.IsSet(TutorialFlags.Flag.CantAffordCommandment));
            Assert.Equal(2, currency.CurrentInfluence);

            // Enough for the cost of 3, but the tablet is empty: nothing is spent.
            TutorialFlags.Clear(TutorialFlags.Flag.CantAffordCommandment);
            currency.SetCurrency(3, false);
            commandments.TryCreateCommandment();
            // At exactly the cost, the flag stays clear.
            Assert.False(TutorialFlags.IsSet(TutorialFlags.Flag.CantAffordCommandment));
            Assert.Equal(3, currency.CurrentInfluence);

            // Votes: liked adds 10 (with the city's trait bonus), neutral nothing, disliked takes 10.
            City city = map.cities.Single();
            CityFaith faith = city.cProps.faith;
            // Faith starts from 50 so that each vote's change can be read directly.
            faith.ChangeCurrentFaithUnits(50f - faith.CurrentFaithUnits, false);
            float bonus = city.TraitBonuses.FaithAdjust;
            // A yes ratio of 1 means liked, giving +10 plus the trait bonus.
            faith.JudgeAndAddCommandmentFromVotes(new Commandment(Word.Food, Verb.Produce, Word.Farm, commandments), 1f);
            Assert.Equal(60f + bonus, faith.CurrentFaithUnits, 3);
            // A ratio of 0.5 is neutral and leaves faith unchanged.
            faith.JudgeAndAddCommandmentFromVotes(new Commandment(Word.Fish, Verb.Consume, Word.Food, commandments), 0.5f);
            Assert.Equal(60f + bonus, faith.CurrentFaithUnits, 3);
            // A ratio of 0 means disliked and takes 10 without any bonus, so faith ends at 50 plus
            // the bonus.
            faith.JudgeAndAddCommandmentFromVotes(new Commandment(Word.Gold, Verb.Destroy, Word.Gems, commandments), 0f);
            Assert.Equal(50f + bonus, faith.CurrentFaithUnits, 3);
        }
    }

    public class TutorialFlagsTests
    {
        [Fact]
        public void TheChroniclersRoomSetsItsFlagsAndLeavingItClearsAllButEverShown()
        {
            // ClearAll first, because ChroniclerEverShown outlasts leaving the room and could be
            // left set by an earlier run.
            TutorialFlags.ClearAll();
            Play.Start();
            Play.Click("Menu/Main/NewGame");
            // Talks through the chronicler's bubbles until the Right option appears.
            Play.Talk(() => GameObject.Find(Play.Bubble + "/Options/Right") != null);
            Assert.True(TutorialFlags.IsSet(TutorialFlags.Flag.ChroniclerShown));
            Assert.True(TutorialFlags.IsSet(TutorialFlags.Flag.ChroniclerEverShown));
            Assert.True(TutorialFlags.IsSet(TutorialFlags.Flag.UnderworldShown));

            // Choosing Right leaves the room, and talking goes on until UnderworldShown is
            // cleared.
            Play.Click(Play.Bubble + "/Options/Right");
            Play.Talk(() => !TutorialFlags.IsSet(TutorialFlags.Flag.UnderworldShown));
            Assert.False(TutorialFlags.IsSet(TutorialFlags.Flag.ChroniclerShown));
            Assert.False(TutorialFlags.IsSet(TutorialFlags.Flag.AdvisorsShown));
            // Of the room's flags, only ChroniclerEverShown survives leaving.
            Assert.True(TutorialFlags.IsSet(TutorialFlags.Flag.ChroniclerEverShown));
        }
    }
}
