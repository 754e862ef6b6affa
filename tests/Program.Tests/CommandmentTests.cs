/*
 * Drives commandments through the world's UI by object paths. A helper reads a Text by path, and
 * another fills the word tablet's condition, verb and target slots. The tests check four flows.
 * Proclaiming spends all 3 starting influence, an unsupported pair disables the button, and a
 * failed proclaim raises the influence banner. Followers act on a commandment and show it in their
 * balloons. With the tutorial off, an association pop-up appears, the tablet's life bar follows
 * lifeForce until the commandment is forgotten, and condemning costs 2. The word tree refuses Fish
 * at 3 of 5 influence and buys it at 6, leaving 1.
 */
using System.Linq;
using Sylatro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Commandments through the world's controls: the word tablet, the tablets, associations and the word tree.</summary>
    public class CommandmentTests
    {
        /// <summary>
        /// If no object has that path, Find returns null and the call fails with a null reference
        /// rather than an assertion.
        /// </summary>
        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        // Opens the word tablet (V) and puts the three words into its slots.
        private static void Compose(string condition, string verb, string target)
        {
            // V is pressed only when the tablet is absent, so Compose also works with the tablet
            // already open, as in the first test.
            if (GameObject.Find("UI/WordTablet") == null)
            {
                Play.Run("key V");
            }
            Play.Click("UI/WordTablet/Words/" + condition);
            // The verb's button sits under Verbs/<verb>/Do/<verb>, so the verb's name appears
            // twice in the path.
            Play.Click("UI/WordTablet/Verbs/" + verb + "/Do/" + verb);
            Play.Click("UI/WordTablet/Words/" + target);
        }

        [Fact]
        public void AComposedCommandmentIsProclaimedForItsCostAndStandsOnTheTablet()
        {
            Play.NewGame();
            CommandmentManager manager = CommandmentManager.instance;
            Play.Run("key V");
            Play.Click("UI/WordTablet/Words/MiddleAged");
            Play.Click("UI/WordTablet/Verbs/Produce/Do/Produce");
            // With only a condition and a verb, the click proclaims nothing and the influence
            // stays at its starting 3.
            Play.Click("UI/AddCommandmentButton");
            Assert.Empty(manager.commandments); // no target yet
            Assert.Equal("3/100", Text("UI/Influence"));

            Play.Click("UI/WordTablet/Words/Metals");
            Assert.Equal("middle-aged produce metals", Text("UI/WordTablet/Commandment"));
            Play.Click("UI/AddCommandmentButton");
            // Proclaiming took the whole cost of 3, from 3 down to 0.
            Assert.Equal("0/100", Text("UI/Influence"));
            Assert.Equal("middle-aged produce metals", manager.commandments.Single().Description);
            Play.Run("key C");
            Assert.Contains("UI/CommandmentTablet/Active/Items/TabletItem(Clone)/Text: \"middle-aged produce metals\"", Play.Run("show UI/CommandmentTablet"));

            // A pair that the interpreter has no case for cannot be proclaimed; with another word
            // Proclaim is tried (and wants influence).
            Compose("Young", "Consume", "Food");
            Assert.Equal("young consume food", Text("UI/WordTablet/Commandment"));
            // For this pair the add button is shown disabled, so clicking it cannot proclaim.
            Assert.Contains("UI/AddCommandmentButton: [button, disabled]", Play.Run("show UI/AddCommandmentButton"));
            // The target slot is chosen again and filled with Berries, giving a pair that Proclaim
            // does try.
            Play.Click("UI/WordTablet/Target");
            Play.Click("UI/WordTablet/Words/Berries");
            Play.Click("UI/AddCommandmentButton");
            // With 0 influence left after the first commandment, the attempt adds nothing and the
            // banner names the cost of 3.
            Assert.Single(manager.commandments);
            Assert.Equal("Not enough influence: a commandment costs 3.", Text("UI/GodCurrencyNotification/Banner/Text"));
        }

        [Fact]
        public void FollowersTakeTheCommandmentsOrdersAndShowItInTheirBalloons()
        {
            Map map = Play.NewGame();
            Compose("MiddleAged", "Produce", "Metals");
            Play.Click("UI/AddCommandmentButton");
            CommandmentFoundation commandment = CommandmentManager.instance.commandments.Single().CurrentFoundation;
            // Speed 3 makes ages pass faster, so followers reach the commandment within the wait.
            Play.Run("key Alpha3");

            // Only a follower whose current action comes from this very foundation and whose
            // balloon is showing ends the wait.
            Play.Until(() => map.followers.Any(f => f.agent.DoingActionFromCommandment() == commandment && f.balloon.IsActive), 6000);
            Follower follower = map.followers.First(f => f.agent.DoingActionFromCommandment() == commandment);
            // Either metal task is accepted; the test does not fix which one the follower is at.
            Assert.Contains(follower.agent.GetCurrentTask(), new[] { Task.BuildMetalMine, Task.MineMetal });
            Assert.Contains("/balloon/commandmentText: \"middle-aged produce metals\"", Play.Run("show Map"));
        }

        [Fact]
        public void ACommandmentIsForgottenAsItIsInterpretedAndCondemningCostsInfluence()
        {
            // The tutorial off in the options, as associations wait for it; then a new game.
            Play.Start();
            Play.Click("Menu/Main/Options");
            // The tutorial starts on, so this click turns it off; Apply saves the change before
            // leaving the options.
            Play.Click("Menu/Options/Gameplay/Tutorial");
            Play.Click("Menu/Options/Apply");
            Play.Click("Menu/Options/Back");
            Play.IntoTheWorld();

            Compose("MiddleAged", "Produce", "Metals");
            Play.Click("UI/AddCommandmentButton");
            Commandment commandment = CommandmentManager.instance.commandments.Single();
            Play.Run("key C");
            // The Image is kept so its fillAmount can be polled as the life drops.
            Image life = GameObject.Find("UI/CommandmentTablet/Active/Items/TabletItem(Clone)/Life").GetComponent<Image>();
            // A freshly proclaimed commandment shows its life bar full.
            Assert.Contains("TabletItem(Clone)/Life: [fill 1.00]", Play.Run("show UI/CommandmentTablet/Active"));
            Play.Run("key Alpha3");
            Play.Until(() => GameObject.Find("UI/NewAssociationPopup/Content") != null, 3000);
            // The header is read before Mouse0 is pressed, so the assertion does not depend on the
            // pop-up still being there.
            string header = Text("UI/NewAssociationPopup/Content/Header");
            Play.Run("key Mouse0");
            // Passing the header as the message shows its actual text if the check fails.
            Assert.True(header.Contains(" was associated with "), header);
            // Its card, under words or verbs.
            Play.Click("UI/AssociationsToggle");
            // The new card can sit under words or under verbs, depending on what was associated;
            // the verbs tab is opened only when the words tab has none.
            if (!Play.Run("show UI/AssociationTree/Window/Words").Contains("AssociationCard(Clone)"))
            {
                Play.Click("UI/AssociationTree/Window/VerbsTab");
            }
            Assert.Contains("AssociationCard(Clone)/First/Text", Play.Run("show UI/AssociationTree/Window"));

            // Each age the open tablet shows the life left after an interpretation.
            Play.Until(() => commandment.lifeForce < commandment.maxLifeForce, 3000);
            // An exact float match: with lifeForce 2 of maxLifeForce 3, the fill must become 2/3
            // as a float, about 0.6666667.
            Play.Until(() => life.fillAmount == (float)commandment.lifeForce / commandment.maxLifeForce, 100);
            // Invariant culture writes the decimal point as the shown text does, "0.67", whatever
            // culture the machine uses.
            Assert.Contains(string.Format(System.Globalization.CultureInfo.InvariantCulture, "TabletItem(Clone)/Life: [fill {0:0.00}]", life.fillAmount),
                Play.Run("show UI/CommandmentTablet/Active"));

            Play.Until(() => CommandmentManager.instance.deadCommandments.Contains(commandment), 6000);
            Play.Click("UI/CommandmentTablet/ForgottenTab");
            // A forgotten commandment's life bar is drawn empty.
            Assert.Equal(0f, GameObject.Find("UI/CommandmentTablet/Forgotten/Items/TabletItem(Clone)/Life").GetComponent<Image>().fillAmount);
            Assert.Contains("Forgotten/Items/TabletItem(Clone)/Text: \"" + commandment.Description + "\"", Play.Run("show UI/CommandmentTablet"));
            // Once forgotten, the commandment no longer has an entry under the active tab.
            Assert.DoesNotContain("Active/Items", Play.Run("show UI/CommandmentTablet"));

            // Waits for at least 2 influence, which the condemn click below takes.
            Play.Until(() => GodCurrency.instance.CurrentInfluence >= 2, 4000);
            int influence = GodCurrency.instance.CurrentInfluence;
            Play.Click("UI/CommandmentTablet/Forgotten/Items/TabletItem(Clone)/Condemn");
            Assert.Equal(influence - 2, GodCurrency.instance.CurrentInfluence);
            Assert.True(commandment.IsCondemned);
        }

        [Fact]
        public void AWordIsBoughtInTheWordTreeForItsCostAndOneTooDearIsRefused()
        {
            Play.NewGame();
            Play.Click("UI/WordTreeToggle");
            Play.Click("UI/WordTree/Tier0/WordTreeItem(Clone)");
            // Fish is the first tier-0 word; it costs 5 and the new game starts with 3, so it is
            // refused.
            Assert.Equal("You do not have enough influence to unlock Fish. You have 3 and need 5.", Text("UI/WordTree/MessageDialog/Text"));
            // Yes only closes the message dialog; Fish stays locked.
            Play.Click("UI/WordTree/MessageDialog/Yes");
            Assert.False(WordDiscovery.instance.IsWordDiscovered(Word.Fish));

            // A period later, with influence 6.
            Play.Run("key Alpha3");
            Play.Until(() => GodCurrency.instance.CurrentInfluence == 6, 4000);
            Assert.Equal("6/100", Text("UI/Influence"));
            Play.Click("UI/WordTree/Tier0/WordTreeItem(Clone)");
            Play.Click("UI/WordTree/ConfirmDialog/Yes");
            Assert.True(WordDiscovery.instance.IsWordDiscovered(Word.Fish));
            // Buying Fish cost 5 of the 6: 6 - 5 = 1.
            Assert.Equal("1/100", Text("UI/Influence"));
            // The shown percentage is the global faith rounded up, so 41.2 reads "42%".
            Play.Until(() => Text("UI/GlobalFaithPercent") == Mathf.CeilToInt(GlobalFaith.instance.GetGlobalFaith()) + "%", 60);
            Play.Run("key V");
            // The bought word appears as a button on the word tablet.
            Assert.Contains("UI/WordTablet/Words/Fish: [button]", Play.Run("show UI/WordTablet/Words"));
        }
    }
}
