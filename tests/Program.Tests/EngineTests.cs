/*
 * Checks how the game behaves across its lifetime in the host engine. The first scene's Startup
 * must survive the menu's load and stay the only Startup when that scene is loaded again. Menu
 * buttons swap pages, and Apply is enabled only after a change. Options saved by Apply come back
 * in a new run that starts from a copy of the old run's files, while unapplied changes are lost.
 * Game speed scales the game clock and WaitForSeconds waits while real time keeps running: paused,
 * nothing advances; at four times speed, a one-second wait passes in about a quarter of the
 * frames.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class EngineTests
    {
        [Fact]
        public void FirstSceneGoesOnToTheMenuOnceAndOutlivesSceneLoads()
        {
            Play.Start();
            Startup startup = Object.FindObjectOfType<Startup>();
            Assert.True(startup != null, "Startup was lost when the menu loaded");
            Assert.True(GameObject.Find("Menu/Main") != null);
            // The sound stores that Startup's prefab published stay after the menu replaced its scene.
            Assert.NotNull(GlobalSFXStore.StoreUI);

            // The first scene loaded again: its new Startup gives way to the first one.
            SceneManager.LoadScene(Player.Game.StartupIndex);
            // Three frames let the scene load and the second Startup give way.
            EngineHost.RunFrames(3);

            // The first Startup object is still the only one; the copy from the reloaded scene is
            // gone.
            Assert.Same(startup, Object.FindObjectsOfType<Startup>().Single());
            // StoreUI, checked above, is read through the type, yet no GlobalSFXStore object is
            // left in the scenes.
            Assert.Empty(Object.FindObjectsOfType<GlobalSFXStore>());
            // Loading the first scene again also removed the menu.
            Assert.Null(GameObject.Find("Menu/Main"));
        }

        [Fact]
        public void MenuButtonsOpenAPageAndBackClosesIt()
        {
            Play.Start();
            GameObject main = GameObject.Find("Menu/Main");

            Play.Click("Menu/Main/Options");

            Assert.False(main.activeSelf);
            GameObject options = GameObject.Find("Menu/Options");
            Assert.NotNull(options);
            Button apply = GameObject.Find("Menu/Options/Apply").GetComponent<Button>();
            // With nothing changed yet, Apply is not interactable; one toggle click enables it.
            Assert.False(apply.interactable);
            Play.Click("Menu/Options/Gameplay/Tooltips");
            Assert.True(apply.interactable);

            Play.Click("Menu/Options/Back");

            Assert.False(options.activeSelf);
            Assert.True(main.activeSelf);
            // Find returns null for inactive objects, so this shows the options page was
            // deactivated, not destroyed.
            Assert.Null(GameObject.Find("Menu/Options/Apply"));
        }

        [Fact]
        public void AppliedOptionsComeBackAfterARestartAndUnappliedOnesDoNot()
        {
            Play.Start();
            Play.Click("Menu/Main/Options");
            Play.Click("Menu/Options/Gameplay/Tooltips");
            // TypeText must report true, so the 25 has to have gone into the input field.
            Assert.True(EngineHost.TypeText(GameObject.Find("Menu/Options/Twitch/PollDuration"), "25"));
            Play.Click("Menu/Options/Apply");
            // Clicked after Apply and never applied, so the restart must not keep it.
            Play.Click("Menu/Options/Gameplay/Tutorial");
            EngineHost.Quit();

            // A new run that finds only the files the last one left.
            string last = EngineHost.PersistentDataPath;
            EngineHost.Reset();
            // A fresh path, so the new run sees only the files copied from the last one.
            EngineHost.PersistentDataPath = last + "-restarted";
            foreach (string file in Directory.GetFiles(last))
            {
                File.Copy(file, Path.Combine(EngineHost.PersistentDataPath, Path.GetFileName(file)));
            }
            Player.Game.Start();

            // Tooltips start on; the applied click turned them off.
            Assert.False(Options.Tooltips);
            // The unapplied tutorial click was lost, so the tutorial is on again.
            Assert.True(Options.Tutorial);
            Assert.Equal(25, Options.TwitchPollDuration);
            Play.Click("Menu/Main/Options");
            Assert.False(GameObject.Find("Menu/Options/Gameplay/Tooltips").GetComponent<Toggle>().isOn);
            Assert.Equal("25", GameObject.Find("Menu/Options/Twitch/PollDuration").GetComponent<InputField>().text);
        }

        [Fact]
        public void GameSpeedScalesTheGamesWaitsAndClockWhileRealTimeGoesOn()
        {
            Map map = Play.NewGame();
            GameTime clock = GameTime.GetInstance();
            GameTimeSpeeds speeds = GameTimeSpeeds.Instance;
            Follower mother = map.cities.Single().followers.First();

            speeds.SetSpeed(GameTimeSpeeds.Index.FULLPAUSE);
            EngineHost.RunFrame();
            // Snapshots of game time and real time, taken once the pause has taken effect.
            float gameSeconds = clock.totalTime, realSeconds = clock.unscaledTotalTime;
            mother.fertility = 0.5f;
            // The birth waits one second (WaitForSeconds), then the fertility starts over.
            mother.SignalBirth();
            EngineHost.RunFrames(90);

            Assert.Equal(gameSeconds, clock.totalTime);
            // Paused, the one-second wait never ends, so the fertility has not started over.
            Assert.Equal(0.5f, mother.fertility);
            // Ninety frames must add at least 2.9 real seconds, about 1/30 s per frame.
            Assert.True(clock.unscaledTotalTime >= realSeconds + 2.9f);

            // Four times the speed: the second passes in about a quarter of the frames.
            speeds.SetSpeed(3);
            int frames = 0;
            // Counts frames until the birth's wait ends and the fertility starts over at 0, giving
            // up after 30.
            for (; mother.fertility != 0f && frames < 30; frames++)
            {
                EngineHost.RunFrame();
            }
            // At about 1/30 s per frame and four times speed, one game second takes 30 / 4 = 7.5
            // frames, hence 7 to 10.
            Assert.InRange(frames, 7, 10);
            Assert.True(clock.totalTime > gameSeconds);
        }
    }
}
