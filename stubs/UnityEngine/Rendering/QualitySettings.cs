// Part of the engine stand-in (replaces Unity): QualitySettings, kept and never drawn with. The levels are the project's;
// the stand-in knows none of their settings and starts at the first.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int level;

        public static float shadowDistance { get; set; } = 150f;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }
    }
}
