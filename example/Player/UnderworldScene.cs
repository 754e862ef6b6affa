using UnityEngine;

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
            GameObject couch = Kit.Obj("Couch", root.transform);
            couch.tag = "AncestorObjectsShared";
            GameObject desk = Kit.Obj("Desk", root.transform);
            desk.tag = "ChroniclerObjects";

            Canvas canvas = Kit.Canvas("UnderworldUI", root.transform);
            canvas.tag = "UnderWorldCanvas";
            ChroniclerScreen chronicler = Kit.UiObj("Chronicler", canvas.transform).AddComponent<ChroniclerScreen>();
            Kit.Wire(chronicler, "switchUnderworldButton", Kit.Button("SwitchButton", chronicler.transform, "Advisors"));
            Kit.Wire(chronicler, "exitUnderworldButton", Kit.Button("ExitButton", chronicler.transform, "To the world"));
            Kit.Wire(chronicler, "_canvasController", chronicler.gameObject.AddComponent<CanvasGroupController>());
            Kit.AutoWire(root);
            Kit.Wire(root.GetComponentInChildren<SpiralChunks>(true), "camera", camera);
        }
    }
}
