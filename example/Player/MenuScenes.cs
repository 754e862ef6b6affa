using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>The scenes around the world: the first scene, the menu, the loading screen, the end screen and the underworld.</summary>
    public static class MenuScenes
    {
        /// <summary>Scene 0: the Startup object, whose onDone goes on to the menu.</summary>
        public static void BuildStartup()
        {
            Startup startup = Kit.Add<Startup>("Startup");
            GameObject sounds = EngineHost.BuildAsset(() =>
            {
                GameObject prefab = Kit.Obj("GlobalSFXStore");
                GlobalSFXStore store = prefab.AddComponent<GlobalSFXStore>();
                Kit.Wire(store, "store", Assets.Get<SFXStore>());
                Kit.Wire(store, "storeUI", Assets.Get<SFXStoreUI>());
                prefab.AddComponent<SFXPlayer>();
                return prefab;
            });
            Kit.Wire(startup, "prefabs", new[] { sounds });
            UnityEngine.Events.UnityEvent onDone = new UnityEngine.Events.UnityEvent();
            onDone.AddListener(GameInitializer.SwitchMenu);
            Kit.Wire(startup, "onDone", onDone);
        }

        /// <summary>Scene 1: the menu and its pages.</summary>
        public static void BuildMenu()
        {
            Canvas canvas = Kit.Canvas("Menu");
            Menu menu = canvas.gameObject.AddComponent<Menu>();
            NewGameBehaviour newGame = canvas.gameObject.AddComponent<NewGameBehaviour>();
            GameObject main = Kit.UiObj("Main", canvas.transform);
            Kit.Button("NewGame", main.transform, "New game", newGame.StartNewGame);
            Kit.Wire(menu, "pages", new[] { main });
        }

        /// <summary>Scene 5: the loading screen.</summary>
        public static void BuildLoading()
        {
            Canvas canvas = Kit.Canvas("Loading");
            LoadingScreen screen = canvas.gameObject.AddComponent<LoadingScreen>();
            Kit.Wire(screen, "progressBar", Bar("Progress", canvas.transform));
            Kit.Wire(screen, "subProgressBar", Bar("SubProgress", canvas.transform));
            Kit.Wire(screen, "progressText", Kit.Label("ProgressText", canvas.transform));
            Kit.Wire(screen, "subProgressText", Kit.Label("SubProgressText", canvas.transform));
        }

        private static ProgressBar Bar(string name, Transform parent)
        {
            GameObject go = Kit.UiObj(name, parent);
            ProgressBar bar = go.AddComponent<ProgressBar>();
            Kit.Wire(bar, "fill", Kit.Image("Fill", go.transform));
            return bar;
        }

        /// <summary>Scene 4: the end screen.</summary>
        public static void BuildEndScreen()
        {
        }

        /// <summary>The underworld, loaded by name on top of the world.</summary>
        public static void BuildUnderworld()
        {
        }
    }
}
