// Part of the engine stand-in (replaces Unity): the immediate-mode GUI (GUI, GUILayout). The stand-in runs no OnGUI pass and draws nothing;
// its settings are kept, and no button is ever clicked.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static int depth { get; set; }

        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class GUILayout
    {
        public static void BeginHorizontal() { }

        public static void EndHorizontal() { }

        public static void BeginVertical() { }

        public static void EndVertical() { }

        public static void Label(string text) { }

        /// <summary>Whether the button was clicked in this OnGUI pass: never, as there is none.</summary>
        public static bool Button(string text) { return false; }
    }
}
