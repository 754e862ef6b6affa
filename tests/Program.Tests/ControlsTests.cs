/*
 * Checks the world's controls through keys, clicks and the set command. The speed toggles must
 * always have exactly one on. Keys 3 and Space change the game's pace, and ages count frames. The
 * camera's moves per key are measured in its own flat frame, for the default keyboard layout and
 * for another layout chosen in the options, which must survive a restart. The set command moves
 * sliders as a drag would: the custom game's island count shapes the new world, and the master
 * volume is kept across a restart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The world's controls: the game's speed, the camera's keys and wheel, the keyboard layout, the sliders.</summary>
    public class ControlsTests
    {
        /// <summary>
        /// Names of the speed toggles that are on; each test expects exactly one name.
        /// </summary>
        private static string[] TogglesOn()
        {
            return GameObject.Find("UI/Speed").GetComponentsInChildren<Toggle>().Where(t => t.isOn).Select(t => t.name).ToArray();
        }

        [Fact]
        public void SpeedKeysAndTogglesSetTheGamesPaceAndOnlyOneIsOn()
        {
            Play.NewGame();
            GameTime time = GameTime.GetInstance();
            Assert.Equal(new[] { "speed1Toggle" }, TogglesOn());

            // An age every 300 frames at normal speed: four at speed 3.
            Play.Run("key Alpha3");
            Assert.Equal(new[] { "speed3Toggle" }, TogglesOn());
            int ages = time.totalAges;
            EngineHost.RunFrames(300);
            // Four ages are expected, but 3 to 5 are accepted, as the 300-frame window need not
            // start on an age boundary.
            Assert.InRange(time.totalAges - ages, 3, 5);

            Play.Click("UI/Speed/pauseToggle");
            Assert.Equal(new[] { "pauseToggle" }, TogglesOn());
            ages = time.totalAges;
            EngineHost.RunFrames(600);
            // While paused, 600 frames pass without a single new age.
            Assert.Equal(ages, time.totalAges);

            // From pause, Space gives normal speed and a second Space pauses again.
            Play.Run("key Space");
            Assert.Equal(new[] { "speed1Toggle" }, TogglesOn());
            Play.Run("key Space");
            Assert.Equal(new[] { "pauseToggle" }, TogglesOn());
        }

        // How far the world's camera moves forward (along its flat view) for a key, and how far up.
        private static Vector3 Moved(string key)
        {
            Transform camera = GameObject.Find("Main Camera").transform;
            // The forward axis is flattened (its height zeroed, then normalized), so the camera's
            // downward tilt neither shortens nor lifts the measured forward move.
            Vector3 forward = new Vector3(camera.forward.x, 0f, camera.forward.z).normalized;
            Vector3 before = camera.position;
            Play.Run(key);
            Vector3 delta = camera.position - before;
            // x is the move along camera.right, y the raw change in height, z the move along the
            // flattened forward.
            return new Vector3(Vector3.Dot(delta, camera.right), delta.y, Vector3.Dot(delta, forward));
        }

        [Fact]
        public void TheChosenKeyboardLayoutMovesTheCameraAlsoAfterARestart()
        {
            Play.NewGame();
            Assert.True(Moved("key W").z > 1f);
            Assert.True(Moved("key D").x > 1f);
            Assert.True(Moved("key R").y > 1f);
            // Z moves nothing with the default layout; it does only with the layout chosen below.
            Assert.Equal(Vector3.zero, Moved("key Z"));
            Transform camera = GameObject.Find("Main Camera").transform;
            float yaw = camera.eulerAngles.y;
            Play.Run("key E");
            // E turns the camera about the vertical axis, changing its yaw.
            Assert.NotEqual(yaw, camera.eulerAngles.y);

            GameInitializer.SwitchMenu();
            Play.Until(() => GameObject.Find("Menu/Main/Options") != null);
            Play.Click("Menu/Main/Options");
            Play.Click("Menu/Options/Gameplay/Keyboard");
            Play.Click("Menu/Options/Gameplay/Keyboard/List/Option 1");
            Play.Click("Menu/Options/Apply");

            // The layout must come back from what Apply saved, as the restart then enters the
            // world anew.
            Play.Restart();
            Play.IntoTheWorld();
            Assert.True(Moved("key Z").z > 1f);
            Assert.Equal(Vector3.zero, Moved("key W"));
            // With the chosen layout Z moves forward, W does nothing and Q moves left, a negative
            // x.
            Assert.True(Moved("key Q").x < -1f);
        }

        [Fact]
        public void SetMovesTheCustomGamesSlidersAndTheVolumeAsADragWould()
        {
            Play.Start();
            Play.Click("Menu/Main/CustomGame");
            Play.Click("Menu/CustomGame/Advanced");
            // Set puts the slider's value to 3 as a drag would, and the new world must then have
            // three islands.
            Play.Run("set Menu/CustomGame/Sliders/Islands 3");
            Play.Click("Menu/CustomGame/Start");
            Play.Until(() => Map.current != null && Map.current.cities.Count > 0);
            Assert.Equal(3, global::World.GetInstance().islands.Count);

            GameInitializer.SwitchMenu();
            Play.Until(() => GameObject.Find("Menu/Main/Options") != null);
            Play.Click("Menu/Main/Options");
            Play.Run("set Menu/Options/Sound/Master 0.4");
            Play.Click("Menu/Options/Apply");
            Play.Restart();
            Play.Click("Menu/Main/Options");
            // The precision 3 compares to three decimal places, allowing for float rounding in the
            // saved volume.
            Assert.Equal(0.4f, GameObject.Find("Menu/Options/Sound/Master").GetComponent<Slider>().value, 3);
        }
    }
}
