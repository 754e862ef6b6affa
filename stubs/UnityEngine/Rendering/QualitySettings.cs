// Part of the engine stand-in (replaces Unity): QualitySettings, kept and never drawn with.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int level;

        public static float shadowDistance { get; set; } = 150f;

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}
