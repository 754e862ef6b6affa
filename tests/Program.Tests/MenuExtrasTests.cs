/*
 * Exercises the menu's extra pages and the developer keys through clicks and key presses on the
 * running game, reading back labels, files and the log. The changelog test captures the console
 * while a link is clicked. The bug report test runs a local tracker on a free port with the game's
 * tracker host mapped to it, then sends once more after the tracker is gone. The developer key
 * test builds a one-island world in which to found a second city, start a war and remove the first
 * city.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MenuExtrasTests
    {
        private static string Shown(string path)
        {
            // Reads a label's text by its scene path; Find throws nothing here, so a missing
            // object fails the test on GetComponent.
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        [Fact]
        public void TheChangelogShowsTheVersionAndItsHistoryAndALinkPrintsItsAddress()
        {
            Play.Start();
            Play.Click("Menu/Main/Changelog");
            // The title is the word Version followed by Config.version, with any trailing carriage
            // return trimmed before comparing.
            Assert.Equal("Version " + Config.version, Shown("Menu/Changelog/Title").TrimEnd('\r'));
            Assert.Contains("- The menu:", Shown("Menu/Changelog/History/Entry(Clone)"));
            Play.Click("Menu/Changelog/Back");

            // Opening a link prints its address to the console, so standard output is swapped for
            // a StringWriter, and the finally puts it back even if the click throws.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Play.Click("Menu/Main/Links/Website");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("[OpenURL] https://game.example/", printed.ToString().Trim());
        }

        [Fact]
        public void ABugReportReachesTheTrackerWithTheLogAndIsKeptWhenTheTrackerIsGone()
        {
            string folder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            // Port 0 lets the system pick a free port, and the listener is stopped at once so the
            // tracker can bind that same port, to which the tracker host name is mapped.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            EngineHost.MapHost("bugs.example", "127.0.0.1:" + port);
            BugTracker.Tracker tracker = new BugTracker.Tracker(folder, port);
            try
            {
                Play.Start();
                Debug.Log("Something went wrong in the menu");
                Play.Click("Menu/Main/BugReport");
                Button send = GameObject.Find("Menu/BugReport/Send").GetComponent<Button>();
                // Send stays disabled until a description has been typed.
                Assert.False(send.interactable);

                Play.Run("type Menu/BugReport/Description The river dries up in winter");
                Play.Click("Menu/BugReport/Send");
                Play.Click("Menu/BugReport/Confirm/Yes");
                Assert.Equal("The bug report was sent. Thank you!", Shown("Menu/BugReport/Message/Text"));
                // Exactly one issue file reaches the tracker's fresh folder, holding the typed
                // summary and the line logged before the report was opened.
                string issue = File.ReadAllText(Directory.GetFiles(folder).Single());
                Assert.Contains("Summary: The river dries up in winter", issue);
                Assert.Contains("[Log] Something went wrong in the menu\n", issue);
                Play.Click("Menu/BugReport/Message/Ok");
                Assert.NotNull(GameObject.Find("Menu/Main"));
            }
            finally
            {
                // Disposing the tracker before the second report makes that send fail.
                tracker.Dispose();
            }

            Play.Click("Menu/Main/BugReport");
            Play.Run("type Menu/BugReport/Description The river dries up in summer");
            Play.Click("Menu/BugReport/Send");
            Play.Click("Menu/BugReport/Confirm/Yes");
            // A failed send keeps the typed description and re-enables Send, so the player can try
            // again.
            Assert.Equal("The bug report could not be sent. Please try again later.", Shown("Menu/BugReport/Message/Text"));
            Play.Click("Menu/BugReport/Message/Ok");
            Assert.Equal("The river dries up in summer", GameObject.Find("Menu/BugReport/Description").GetComponent<InputField>().text);
            Assert.True(GameObject.Find("Menu/BugReport/Send").GetComponent<Button>().interactable);
        }

        [Fact]
        public void DeveloperKeysFoundACityStartAWarRemoveTheFirstCityAndLogTheFollowers()
        {
            // A world of one island (the hard island preset), as a war is fought on one island.
            Play.Start();
            Play.Click("Menu/Main/CustomGame");
            Play.Click("Menu/CustomGame/Difficulty/Island/Harder");
            Map map = Play.IntoTheWorld("Menu/CustomGame/Start");
            City first = map.cities.Single();

            Play.Run("key F2");
            Assert.Equal(2, map.cities.Count);
            City second = map.cities[1];
            // Four births are asked for; a new city's cap lets three in.
            Assert.Equal(3, second.followers.Count);
            Assert.Single(map.world.islands);

            // Both cities' followers ready to fight, as after ten ages.
            foreach (Follower follower in map.followers)
            {
                // Readies each follower at once for war, so that F6 can start one between the two
                // cities.
                follower.InstantRefreshWarrior();
            }
            Play.Run("key F6");
            Assert.True(first.cityRelations.GetOpinionByCity(second).atWar);

            // The city goes with its followers (the main count's) and the other's relation to it.
            Play.Run("key F7");
            Assert.Same(second, map.cities.Single());
            // The main follower count label follows the remaining city's followers.
            Assert.Equal(second.followers.Count.ToString(), Shown("UI/MainUI/followersAmountText"));
            // N and thirty frames with no engine error show that the game keeps running after the
            // removal.
            Play.Run("key N");
            EngineHost.RunFrames(30);
            Assert.Equal(0, EngineHost.ErrorCount);

            // Each follower's info, in the log that a bug report from the menu attaches.
            Play.Run("key F11");
            // The first follower's name line as logged by F11; it is checked after switching to
            // the menu, so the log survives the switch.
            string info = "[Log] Name: " + second.followers[0].name + "\n";
            GameInitializer.SwitchMenu();
            Play.Until(() => GameObject.Find("Menu/Main") != null);
            Assert.Contains(info, Log.GetInstance().GetLogString());
        }
    }
}
