// Part of the engine stand-in (replaces Unity): Screen: the size the game is shown at, 1920 x 1080 at 60 Hz unless the host sets another.
namespace UnityEngine
{
    public static class Screen
    {
        internal const int DefaultWidth = 1920;
        internal const int DefaultHeight = 1080;
        internal const int DefaultRefreshRate = 60;

        public static int width { get; internal set; } = DefaultWidth;

        public static int height { get; internal set; } = DefaultHeight;

        internal static int refreshRate = DefaultRefreshRate;

        /// <summary>The modes the display supports: here, the one the host gave it.</summary>
        internal static Resolution[] displayModes = { new Resolution { width = DefaultWidth, height = DefaultHeight, refreshRate = DefaultRefreshRate } };

        public static Resolution[] resolutions
        {
            get { return (Resolution[])displayModes.Clone(); }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = refreshRate }; }
        }

        /// <summary>The game is shown at that size from now on; there is no display here to switch to full screen.</summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            if (preferredRefreshRate > 0)
            {
                refreshRate = preferredRefreshRate;
            }
        }
    }
}
