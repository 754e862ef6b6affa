/*
 * Checks the menu's page stack, the options page and the loading screen through clicks on a
 * running game. Pages push over each other so that only the top one is active, Back pops them, and
 * the bottom page is never popped. The options test follows a change from slider to mixer to saved
 * file, restarting the engine on a copy of the data folder to read it back. The loading test
 * samples the screen each frame until its finished event fires.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MenuTests
    {
        private static bool Shown(string page)
        {
            // GameObject.Find returns only active objects, so a page counts as shown only while it
            // is active.
            return GameObject.Find("Menu/" + page) != null;
        }

        [Fact]
        public void PagesPushAndPopAndTheGraveyardOpensOnTopOfTheMainPage()
        {
            Play.Start();
            Assert.True(Shown("Main"));
            Assert.False(Shown("CustomGame"));

            Play.Click("Menu/Main/CustomGame");
            Assert.True(Shown("CustomGame"));
            Assert.False(Shown("Main"));
            Play.Click("Menu/CustomGame/Back");
            Assert.True(Shown("Main"));
            Assert.False(Shown("CustomGame"));

            // As the end screen goes on: a fresh menu with the graveyard pushed.
            GameInitializer.SwitchMenu("Graveyard");
            // The switch takes frames, so the test waits for the graveyard page to appear.
            Play.Until(() => Shown("Graveyard"));
            Assert.False(Shown("Main"));
            Play.Click("Menu/Graveyard/Back");
            Assert.True(Shown("Main"));

            // The bottom page stays.
            UnityEngine.Object.FindObjectOfType<Menu>().PopPage();
            Assert.True(Shown("Main"));
        }

        [Fact]
        public void OptionsApplyAppliesAndSavesAndBackDiscards()
        {
            Play.Start();
            Play.Click("Menu/Main/Options");
            OptionsBehavior options = GameObject.Find("Menu/Options").GetComponent<OptionsBehavior>();
            // The mixer's private parameters dictionary is read through EngineHost.Read, so the
            // test sees the volume the mixer actually holds.
            var mixer = (Dictionary<string, float>)EngineHost.Read((AudioMixer)EngineHost.Read(options, "mixer"), "parameters");
            Slider master = GameObject.Find("Menu/Options/Sound/Master").GetComponent<Slider>();
            Button apply = GameObject.Find("Menu/Options/Apply").GetComponent<Button>();
            Assert.Equal(1f, master.value);
            Assert.False(apply.interactable);

            // Heard at once, but Back puts it all back.
            master.value = 0.5f;
            Assert.True(apply.interactable);
            // The slider's 0.5 reaches the mixer, converted by AudioVolume.NormalizedToReal,
            // before Apply is pressed.
            Assert.Equal(AudioVolume.NormalizedToReal(0.5f), mixer["MasterVolume"]);
            Play.Click("Menu/Options/Back");
            Assert.Equal(1f, Options.SoundMaster);
            Assert.Equal(AudioVolume.NormalizedToReal(1f), mixer["MasterVolume"]);
            Play.Click("Menu/Main/Options");
            Assert.Equal(1f, master.value);

            // Picks a level other than the current one, 2 when it is 1 and 1 otherwise, so the
            // change is visible.
            int quality = QualitySettings.GetQualityLevel() == 1 ? 2 : 1;
            Play.Click("Menu/Options/Graphics/Quality");
            Play.Click("Menu/Options/Graphics/Quality/List/Option " + quality);
            GameObject.Find("Menu/Options/Gameplay/ZoomSpeed").GetComponent<Slider>().value = 2000f;
            // Clicking the tutorial toggle turns it off, as the later checks expect.
            Play.Click("Menu/Options/Gameplay/Tutorial");
            Play.Click("Menu/Options/Apply");
            Assert.False(apply.interactable);
            Assert.Equal(quality, QualitySettings.GetQualityLevel());
            Assert.Equal(2000f, Options.ZoomSpeed);
            Assert.False(Options.Tutorial);

            // The next run of the game, from a copy of this one's data, reads them back.
            string copy = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(copy);
            // Every file of the data folder is copied, so the restart sees exactly what Apply
            // saved.
            foreach (string file in Directory.GetFiles(EngineHost.PersistentDataPath))
            {
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            }
            // Reset clears the engine and the data path moves to the copy before the game starts,
            // so the options must be read from the saved files.
            EngineHost.Reset();
            EngineHost.PersistentDataPath = copy;
            Player.Game.Start();
            Play.Click("Menu/Main/Options");
            Assert.Equal(2000f, GameObject.Find("Menu/Options/Gameplay/ZoomSpeed").GetComponent<Slider>().value);
            Assert.False(GameObject.Find("Menu/Options/Gameplay/Tutorial").GetComponent<Toggle>().isOn);
            Assert.Equal(quality, Options.Quality);
        }

        [Fact]
        public void LoadingScreenShowsTheNewGamesStepsAndGoesWhenTheWorldIsThere()
        {
            Play.Start();
            var steps = new List<string>();
            int finished = 0;
            bool worldThere = false;
            // Counts finishes and records whether the map already has a city when the screen
            // reports it is done.
            Action onFinished = () =>
            {
                finished++;
                worldThere = Map.current != null && Map.current.cities.Count > 0;
            };
            LoadingScreen.onLoadScreenFinished += onFinished;
            try
            {
                Play.Click("Menu/Main/NewGame");
                // Each frame while the screen is up, the step text and the fill rounded to one
                // decimal are joined, and a sample is kept only when it differs from the last, so
                // each step is listed once.
                Play.Until(() =>
                {
                    if (LoadingScreen.isActive)
                    {
                        float fill = GameObject.Find("Loading/Progress/Fill").GetComponent<Image>().fillAmount;
                        string text = GameObject.Find("Loading/ProgressText").GetComponent<Text>().text + " " + fill.ToString("0.0", CultureInfo.InvariantCulture);
                        if (steps.LastOrDefault() != text)
                        {
                            steps.Add(text);
                        }
                    }
                    return finished > 0;
                });
            }
            finally
            {
                // The handler is removed in finally so it does not stay subscribed into later
                // tests.
                LoadingScreen.onLoadScreenFinished -= onFinished;
            }

            // Six steps with fills rising by 0.2, from 0.0 to 1.0.
            Assert.Equal(new[] { "Loading objects 0.0", "Generating world 0.2", "Initializing map 0.4", "Initializing time 0.6", "Finishing up 0.8", "Done 1.0" }, steps);
            Assert.True(worldThere);
            Assert.False(LoadingScreen.isActive);
            // Five more frames without another call show that the finished event fires only once.
            EngineHost.RunFrames(5);
            Assert.Equal(1, finished);
        }
    }
}
