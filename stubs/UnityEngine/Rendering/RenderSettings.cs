// Part of the engine stand-in (replaces Unity): RenderSettings (the scene's skybox, ambient light and fog color), kept and never drawn.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }

        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);

        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
    }
}
