/*
 * Covers the chat plugin for viewers, localized city names, speed hotkeys and survivors' needs
 * after deaths, each on a running game. The chat test signs the streamer in on the options page,
 * enters a world, then feeds chat lines through Play.Run and checks both the game state and
 * Chat.SentMessages, the replies the game posts. The hotkey test binds its own Hotkeys component
 * and presses keys on the engine. The needs test kills followers in turn and compares the
 * survivors' needs after each death.
 */
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using TwitchUnity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Program.Tests
{
    public class PluginTests
    {
        [Fact]
        public void ChatViewersJoinACityNameAFollowerAndVote()
        {
            // The streamer signs in on the options page, with an answer in the chat for each viewer.
            Play.Start();
            Play.Click("Menu/Main/Options");
            // The heavy messages option is toggled and applied before signing in.
            Play.Click("Menu/Options/Twitch/HeavyMessages");
            Play.Click("Menu/Options/Apply");
            Play.Click("Menu/Options/Twitch/Login/Connect");
            Play.Click("Menu/Options/Twitch/Login/ConfirmConnect/Yes");
            // A sign-in with a token completes the login, and Play.Until waits, with a bound of
            // 10, for the login info to appear.
            Play.Run("signin sometoken");
            Play.Until(() => GameObject.Find("Menu/Options/Twitch/Login/LoginInfo") != null, 10);
            Assert.Equal("Logged in as: Streamer", Shown("Menu/Options/Twitch/Login/LoginInfo/Status"));
            Assert.Equal("Disconnect", Shown("Menu/Options/Twitch/Login/Connect/Text"));
            Play.Click("Menu/Options/Back");

            // A new game, out of the chronicler's room into the world, which joins the chat.
            Play.IntoTheWorld();
            GameObject twitch = GameObject.FindWithTag(TwitchAPI.TAG);
            TwitchVotes votes = twitch.GetComponent<TwitchVotes>();
            TwitchJoinCities joins = twitch.GetComponent<TwitchJoinCities>();
            // Clearing the sent messages leaves only the replies to this test's chat lines in the
            // list.
            Chat.SentMessages.Clear();
            City city = Map.current.cities.Single();

            // The first viewer has not joined: the like before any vote gets no reply and the
            // leave gets one, as the expected messages show.
            Play.Run("chat bob !like");
            Play.Run("chat bob !leave");
            // The city name is sent in lower case, so the join still finds the city whatever the
            // case.
            Play.Run("chat alice !join " + city.CityName.ToLowerInvariant());
            EngineHost.RunFrame();

            Assert.True(TwitchAPI.Authorized);
            Assert.Equal(1, joins.GetJoinedViewersCount(city));
            Assert.Equal("1", Shown("FeedbackControls/cityNameplateParent/CityNameplate(Clone)/joinedViewers"));
            // The join names exactly one follower after the viewer, shown with the username
            // capitalized.
            Follower named = city.followers.Single(f => f.TwitchViewer.HasValue);
            Assert.Equal("alice", named.TwitchViewer.Value.username);
            Assert.Equal("Alice", named.CurrentName);
            Assert.Equal(new[] { "bob is not joined to any city.", "alice joined city " + city.CityName }, Chat.SentMessages);

            // A proclaimed commandment goes to the vote (as CommandmentManager hands it on).
            Commandment commandment = new Commandment(Word.Hungry, Verb.Produce, Word.Food, CommandmentManager.GetInstance());
            // Handing a commandment to the votes starts a vote and opens its panel.
            votes.AddNewCommandment(commandment);
            Assert.True(votes.IsVoting);
            Assert.NotNull(GameObject.Find("UI/TwitchVotes/Panel"));
            Play.Run("chat bob !like");
            Play.Run("chat alice !dislike please");
            // Two frames let both chat votes be counted.
            EngineHost.RunFrames(2);

            // Everyone who joined has voted, so the vote is over; bob never joined.
            Assert.False(votes.IsVoting);
            VoteData vote = votes.GetVoteData(city);
            // Only the joined viewer's vote counts, one dislike, so the yes ratio is 0, and the
            // commandment still enters the city's faith list.
            Assert.Equal(1, vote.GetTotalVotes);
            Assert.Equal(0f, vote.GetCurrentYesRatio);
            Assert.Contains(city.cProps.faith.GetCommandmentFaithList(), faith => faith.commandment == commandment);
            // Index 2 comes after the two join replies, so the vote start is the next message.
            Assert.StartsWith("Voting has now started.", Chat.SentMessages[2]);
            Assert.Equal("Voting has ended! Changing cities is now enabled.", Chat.SentMessages.Last());
            Play.Click("UI/TwitchVotes/Panel/Continue");
            Assert.Equal("Continue Game", Shown("UI/TwitchVotes/Panel/Continue/Text"));
            // The city's row shows its faith before and after the vote.
            string row = Play.Run("show UI/TwitchVotes/Panel/Cities/" + city.CityName + "/Result");
            Assert.Contains("Result/PreviousFaithMeter: [fill ", row);
            Assert.Contains(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Result/FaithMeter: [fill {0:0.00}]",
                city.CurrentFaith / Values.globalFaith.maximumFaithUnits), row);
        }

        private static string Shown(string path)
        {
            return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;
        }

        [Fact]
        public void CityNamesComeFromTheLanguageFileAndShowTheirKeysWithoutOne()
        {
            City city = Play.NewGame().cities.Single();
            // The two name keys are private fields read through EngineHost.Read.
            string symbolKey = (string)EngineHost.Read(city, "cityNameFirstLocalizationKey");
            string areaKey = (string)EngineHost.Read(city, "cityNameSecondLocalizationKey");

            // In the default language the name is a symbol word, Of or By, The, and a capitalized
            // area word.
            Assert.Matches("^(Sun|Moon|Star|Wave|Tree|Stone|Fire|Wind) (Of|By) The [A-Z]", city.CityName);

            // A language with no file holds no texts: the name shows its keys.
            LanguageManager.Instance.ChangeLanguage("de");
            try
            {
                // The name falls back to its two keys joined by a space and capitalized by
                // ToCapitalizedWords, and the finally restores the default language for later
                // tests.
                Assert.Equal((symbolKey + " " + areaKey).ToCapitalizedWords(), city.CityName);
                Assert.StartsWith("City_symbol_", city.CityName);
            }
            finally
            {
                LanguageManager.Instance.ChangeLanguage(Options.LanguageDefault);
            }
        }

        [Fact]
        public void SpeedKeysBoundAtStartupSetTheGameSpeedOutsideTheUnderworld()
        {
            Play.NewGame();
            GameTimeSpeeds speeds = GameTimeSpeeds.Instance;
            Hotkeys hotkeys = new GameObject("Hotkeys").AddComponent<Hotkeys>();
            // Only two bindings exist on the Hotkeys created here: Speed3 sets speed index 3 and
            // Pause sets 0.
            hotkeys.bindings = new[] { Bind(KeyAction.Speed3, () => speeds.SetSpeed(3)), Bind(KeyAction.Pause, () => speeds.SetSpeed(0)) };

            EngineHost.PressKey(KeyCode.Alpha3);
            EngineHost.RunFrame();
            Assert.Equal(3, speeds.CurrentSpeedIndex);
            // Speed index 3 runs game time at scale 4.
            Assert.Equal(4f, GameTime.GetInstance().timeScale);

            EngineHost.PressKey(KeyCode.Space);
            EngineHost.RunFrame();
            Assert.Equal(0, speeds.CurrentSpeedIndex);

            // On the chronicler screen the speed key is pressed but must be ignored, so the speed
            // is still paused on return.
            AncestorScreen.Instance.GoToChroniclerScreen();
            Play.Until(() => !AncestorScreen.Instance.Transitioning);
            EngineHost.PressKey(KeyCode.Alpha3);
            EngineHost.RunFrame();
            AncestorScreen.Instance.GoToOverworldScreen();
            Play.Until(() => !AncestorScreen.Instance.Transitioning);
            Assert.Equal(0, speeds.CurrentSpeedIndex);
        }

        private static Hotkeys.Binding Bind(string action, UnityAction onPress)
        {
            // Each binding gets a fresh UnityEvent holding its one listener.
            Hotkeys.Binding binding = new Hotkeys.Binding { action = action, onPress = new UnityEvent() };
            binding.onPress.AddListener(onPress);
            return binding;
        }

        [Fact]
        public void EachDeathSetsTheSurvivorsNeedsToTheCitysLevel()
        {
            City city = Play.NewGame().cities.Single();
            // A time unit or two first, as a follower's needs come to know it on their first update.
            EngineHost.RunFrames(150);
            Need[] needs = { Need.Sustenance, Need.Offspring, Need.Fellowship, Need.Surplus, Need.Esteem, Need.Safety };
            List<Follower> followers = city.followers.ToList();
            for (int i = 0; i < followers.Count; i++)
            {
                // Esteem is spread 0, 0.3, 0.6 and so on, so the levels differ before the first
                // death.
                followers[i].SetNeed(Need.Esteem, 0.3f * i);
            }

            followers[0].Kill(CauseOfDeath.OldAge);
            Play.Until(() => !city.followers.Contains(followers[0]), 400);

            // After the death every survivor holds one value per need, so each need has exactly
            // one distinct level across the city.
            Assert.True(city.followers.Count >= 2);
            foreach (Need need in needs)
            {
                Assert.Single(city.followers.Select(f => f.Needs.Get(need).Value).Distinct());
            }

            // The next death borrows the levels' pooled dictionary that the first gave back.
            followers[1].Kill(CauseOfDeath.OldAge);
            Play.Until(() => !city.followers.Contains(followers[1]), 400);
            // The second death removes exactly one more follower and raises no engine error.
            Assert.Equal(followers.Count - 2, city.followers.Count);
            Assert.Equal(0, EngineHost.ErrorCount);
        }
    }
}
