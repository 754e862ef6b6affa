/*
 * Builds the underworld scene in code: a tagged root holding the camera, a light, the couch and
 * desk, and a canvas with the chronicler screen. The chronicler's fields are filled by name
 * through Kit.Wire, UnderworldRooms then adds the speech bubble and the advisors' room, and the
 * whole tree is wired last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The underworld, which AncestorScreen loads by name on top of the world: the chronicler's room
    /// with its camera, and the chronicler screen.
    /// </summary>
    public static class UnderworldScene
    {
        public static void Build()
        {
            GameObject root = Kit.Obj("Underworld");
            root.tag = "UnderWorldScene";
            Camera camera = Kit.Add<Camera>("Camera", root.transform);
            camera.tag = "MainCamera";
            camera.gameObject.AddComponent<Animator>();
            camera.gameObject.AddComponent<AudioListener>();
            Kit.Obj("Light", root.transform).AddComponent<Light>();
            // The couch carries the same tag as the advisors' canvas, so it is shown underground
            // in both rooms; the desk's tag belongs to the chronicler's room alone.
            GameObject couch = Kit.Obj("Couch", root.transform);
            couch.tag = "AncestorObjectsShared";
            GameObject desk = Kit.Obj("Desk", root.transform);
            desk.tag = "ChroniclerObjects";

            Canvas canvas = Kit.Canvas("UnderworldUI", root.transform);
            canvas.tag = "UnderWorldCanvas";
            ChroniclerScreen chronicler = Kit.UiObj("Chronicler", canvas.transform).AddComponent<ChroniclerScreen>();
            // The way out, which the chronicler hides while a dialogue leads the way itself.
            GameObject transitionButtons = Kit.UiObj("TransitionButtons", chronicler.transform);
            Kit.Wire(chronicler, "transitionButtonsParent", transitionButtons);
            Kit.Wire(chronicler, "switchUnderworldButton", Kit.Button("SwitchButton", transitionButtons.transform, "Advisors"));
            Button exit = Kit.Button("ExitButton", transitionButtons.transform, "To the world");
            Kit.Wire(chronicler, "exitUnderworldButton", exit);
            Kit.Wire(chronicler, "exitUnderworldButtonText", exit.GetComponentInChildren<Text>());
            Kit.Wire(chronicler, "_canvasController", chronicler.gameObject.AddComponent<CanvasGroupController>());
            UnderworldRooms.Build(root, chronicler);
            // This runs only once every child, the rooms' ones included, is under root.
            Kit.AutoWire(root);
            // The true argument also finds the component on an inactive object.
            Kit.Wire(root.GetComponentInChildren<SpiralChunks>(true), "camera", camera);
        }
    }
}
