using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The world's sky and its saving parts: the save context's dialogs and name popup, the game
    /// over's continue button, and the pause menu that Escape opens (resume, save and exit, quit
    /// without saving, give up, options).
    /// </summary>
    public static class WorldSaveMenu
    {
        private static Material skybox;

        /// <summary>The sky's material, one asset that the seasons tint.</summary>
        private static Material Skybox
        {
            get { return skybox ?? (skybox = new Material(Shader.Find("Skybox/Procedural")) { name = "WorldSkybox" }); }
        }

        public static void Build(Canvas ui, SaveDataContext context)
        {
            // The scene's lighting holds the sky, as a loaded save finds it; the way back from the underworld puts it back.
            RenderSettings.skybox = Skybox;
            Kit.Wire(Object.FindObjectOfType<AncestorScreen>(), "_overWorldSkyBox", Skybox);

            GameObject saving = Kit.UiObj("Saving", ui.transform);
            Kit.Label("Text", saving.transform, "Saving");
            ProgressBarAnimation bar = Kit.UiObj("Progress", saving.transform).AddComponent<ProgressBarAnimation>();
            Kit.Wire(bar, "fill", Kit.Fill("Fill", bar.transform));
            saving.SetActive(false);
            Kit.Wire(context, "savingDialog", saving);
            Kit.Wire(context, "progressBar", bar);
            Kit.Wire(context, "dialog", MenuScenes.Dialog("Dialog", ui.transform));

            // The name a game is saved under: the field refuses an empty one, and Enter stays off without one.
            GameObject popup = Kit.UiObj("SaveName", ui.transform);
            Kit.Label("Title", popup.transform, "Name of the world");
            FilteredInputField field = Kit.Input("Name", popup.transform).gameObject.AddComponent<FilteredInputField>();
            field.allowEmptyText = false;
            field.messageText = Kit.Label("Message", popup.transform);
            Kit.Wire(context, "saveNamePopupInputField", field);
            Kit.Wire(context, "saveNamePopupEnter", Kit.Button("Enter", popup.transform, "Enter"));
            Kit.Wire(context, "saveNamePopupBack", Kit.Button("Back", popup.transform, "Back"));
            popup.SetActive(false);
            Kit.Wire(context, "saveNamePopup", popup);

            // Shown by the game over only.
            Button continueButton = Kit.Button("continueButton", context.gameOver.transform, "Continue");
            continueButton.gameObject.SetActive(false);
            context.gameOver.continueButton = continueButton;

            GameObject pause = BuildPauseMenu(ui, context);
            context.gameOver.pausMenu = pause;
            Kit.Wire(context, "disableOnSaving", new[] { pause });
        }

        // The pause menu, which holds the world still while it shows; its options page closes first on Escape.
        private static GameObject BuildPauseMenu(Canvas ui, SaveDataContext context)
        {
            GameObject panel = Kit.UiObj("PauseMenu", ui.transform);
            panel.SetActive(false);
            EscapeMenuItem menu = Kit.TiedItem(panel);
            ((UnityEvent)EngineHost.Read(menu, "openEvent")).AddListener(() => context.gameTimeSpeeds.PushOverrideSpeed(0));
            ((UnityEvent)EngineHost.Read(menu, "closeEvent")).AddListener(context.gameTimeSpeeds.PopOverrideSpeed);

            // The options as the world reads them: its bulletin board, and the commandment creation helper that the toggle shows.
            GameObject creationHelper = (GameObject)EngineHost.Read(context.cmdManager, "creationHelper");
            if (creationHelper == null)
            {
                creationHelper = Kit.Obj("creationHelper", context.cmdManager.transform);
                Kit.Wire(context.cmdManager, "creationHelper", creationHelper);
            }
            EscapeMenuItem optionsItem = null;
            CanvasScale scale = ui.gameObject.AddComponent<CanvasScale>();
            GameObject options = MenuScenes.BuildOptions(ui.transform, () => optionsItem.Close(), scale, creationHelper);
            Kit.Wire(options.GetComponent<OptionsBehavior>(), "bulletinBoard", context.bulletinBoard);
            options.SetActive(false);
            optionsItem = Kit.TiedItem(options);

            Kit.Button("Resume", panel.transform, "Resume", menu.Close);
            Kit.Button("Options", panel.transform, "Options", optionsItem.Open);
            Kit.Button("SaveAndExit", panel.transform, "Save and exit", context.SaveCurrentGameAndSwitchToMenu);
            Kit.Button("QuitWithoutSaving", panel.transform, "Quit without saving", context.QuitWithoutSave);
            Kit.Button("GiveUp", panel.transform, "Give up", context.gameOver.GiveUp);

            EscapeMenuControls controls = Kit.Add<EscapeMenuControls>("EscapeMenuControls");
            Kit.Wire(controls, "menu", menu);
            Kit.Wire(controls, "layers", new List<EscapeMenuControls.Layer> { new EscapeMenuControls.Layer { menus = { optionsItem } } });
            Kit.Bind("Back", controls.OnEscapePress);
            return panel;
        }
    }
}
