using UnityEngine;

namespace Player
{
    /// <summary>
    /// The game as the player holds it: its assets, the prefabs the code instantiates, and a builder
    /// per scene, registered under the build indices that the code loads.
    /// </summary>
    public static class Game
    {
        public const int StartupIndex = 0, MenuIndex = 1, WorldIndex = 2, UnderworldIndex = 3, EndScreenIndex = 4, LoadingIndex = 5;

        /// <summary>Registers the scenes and loads the first one, as the player does at start.</summary>
        public static void Start()
        {
            Register();
            EngineHost.LoadScene(StartupIndex);
            EngineHost.RunFrames(2);
        }

        public static void Register()
        {
            EngineHost.RegisterScene(StartupIndex, "Startup", MenuScenes.BuildStartup);
            EngineHost.RegisterScene(MenuIndex, "Menu", MenuScenes.BuildMenu);
            EngineHost.RegisterScene(WorldIndex, "World", WorldScene.Build);
            EngineHost.RegisterScene(EndScreenIndex, "EndScreen", MenuScenes.BuildEndScreen);
            EngineHost.RegisterScene(LoadingIndex, "Loading", MenuScenes.BuildLoading);
            EngineHost.RegisterScene(UnderworldIndex, "Underworld", UnderworldScene.Build);
        }
    }
}
