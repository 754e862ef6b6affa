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
            StartOn(Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N")));
        }

        /// <summary>The player started again on the same data folder, as after quitting: what the game keeps on quit is written first.</summary>
        public static void Restart()
        {
            EngineHost.Quit();
            StartOn(EngineHost.PersistentDataPath);
        }

        private static void StartOn(string data)
        {
            EngineHost.Reset();
            EngineHost.LogLevel = LogType.Error;
            EngineHost.PersistentDataPath = data;
            // The same world each run, so that a failure can be seen again.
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

        /// <summary>The object's path, the names from the root, as a click takes it.</summary>
        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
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
            return IntoTheWorld();
        }

        /// <summary>A new game from the menu (its main page's, or the start button given), through the loading screen and out of the chronicler's room into the world.</summary>
        public static Map IntoTheWorld(string start = "Menu/Main/NewGame")
        {
            Click(start);
            // The chronicler's introduction, to its help question, which is answered no; its last
            // message leads to the world, and the game is paused until the camera is back over it.
            // With the tutorial option off he only greets, and his exit button leads out.
            const string exit = "Underworld/UnderworldUI/Chronicler/TransitionButtons/ExitButton";
            string way = Options.Tutorial ? Bubble + "/Options/Right" : exit;
            Talk(() => !LoadingScreen.isActive && !AncestorScreen.Instance.Transitioning && GameObject.Find(way) != null);
            Click(way);
            Talk(() => AncestorScreen.Instance.CurrentScreenMode == AncestorScreen.ScreenMode.Overworld && !AncestorScreen.Instance.Transitioning);
            // A first-time hint pauses the game until it is closed: the one of the game's speed, shown
            // on arrival, is closed, and the others are off for the tests of the other parts.
            Click("UI/InformationPanel/Panel/Pages/GameSpeed/Close");
            InformationPanel.instance.popupsEnabled = false;
            return Map.current;
        }

        /// <summary>The chronicler's speech bubble, while it is shown.</summary>
        public const string Bubble = "Underworld/UnderworldUI/Chronicler/SpeechBubble/Panel";

        /// <summary>Runs frames, clicking on the chronicler's speech bubble whenever it takes a click, until the condition holds.</summary>
        public static void Talk(Func<bool> condition, int most = 3000)
        {
            Until(() =>
            {
                GameObject next = GameObject.Find(Bubble + "/Continue");
                if (next != null && next.GetComponent<UnityEngine.UI.Button>().IsInteractable())
                {
                    Click(Bubble + "/Continue");
                }
                return condition();
            }, most);
        }
    }
}
