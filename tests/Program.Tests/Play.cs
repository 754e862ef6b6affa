using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Runs the game as the player does, through the engine stand-in's host, for one test at a time.</summary>
    public static class Play
    {
        /// <summary>A fresh run: every scene object gone, a new data folder, the first scene loaded and the menu reached.</summary>
        public static void Start()
        {
            EngineHost.Reset();
            EngineHost.LogLevel = LogType.Error;
            EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            // The same world each run, so that a failure can be seen again.
            UnityEngine.Random.InitState(20261213);
            Player.Game.Start();
        }

        /// <summary>The player started again on the same data folder, as after quitting: what the game keeps on quit is written first.</summary>
        public static void Restart()
        {
            string data = EngineHost.PersistentDataPath;
            EngineHost.Quit();
            EngineHost.Reset();
            EngineHost.LogLevel = LogType.Error;
            EngineHost.PersistentDataPath = data;
            UnityEngine.Random.InitState(20261213);
            Player.Game.Start();
        }

        /// <summary>A typed command of the player (example/Player/Commands.cs), as a person types it; gives back what it printed.</summary>
        public static string Run(string command)
        {
            StringWriter output = new StringWriter();
            Player.Commands.Run(command, output);
            return output.ToString();
        }

        public static void Click(string path)
        {
            GameObject target = GameObject.Find(path);
            Assert.True(target != null, "no active object at " + path);
            Assert.True(EngineHost.Click(target), "nothing to click at " + path);
            EngineHost.RunFrame();
        }

        /// <summary>Runs frames until the condition holds; fails after the most frames given.</summary>
        public static void Until(Func<bool> condition, int most = 2000)
        {
            for (int i = 0; i < most && !condition(); i++)
            {
                EngineHost.RunFrame();
            }
            Assert.True(condition(), "not reached in " + most + " frames");
        }

        /// <summary>A new game from the menu, through the loading screen, then out of the chronicler's room into the world.
        /// The world scene holds what alsoInWorld adds, if given, besides its own objects.</summary>
        public static Map NewGame(Action alsoInWorld = null)
        {
            Start();
            if (alsoInWorld != null)
            {
                EngineHost.RegisterScene(Player.Game.WorldIndex, "World", () =>
                {
                    Player.WorldScene.Build();
                    alsoInWorld();
                });
            }
            Click("Menu/Main/NewGame");
            Until(() => Map.current != null && Map.current.cities.Count > 0 && GameObject.Find("Underworld/UnderworldUI/Chronicler/ExitButton") != null);
            EngineHost.RunFrames(5);
            Click("Underworld/UnderworldUI/Chronicler/ExitButton");
            // The way out pauses the game until the camera is back over the world.
            Until(() => !AncestorScreen.Instance.Transitioning);
            // A first-time hint pauses the game until it is closed: the one of the game's speed, shown
            // on arrival, is closed, and the others are off for the tests of the other parts.
            Click("UI/InformationPanel/Panel/Pages/GameSpeed/Close");
            InformationPanel.instance.popupsEnabled = false;
            return Map.current;
        }
    }
}
