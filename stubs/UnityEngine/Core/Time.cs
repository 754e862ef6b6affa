// Part of the engine stand-in (replaces Unity): Time, which the host advances by a fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        private static float timeScaleValue = 1f;

        // The real time one frame takes; the host sets it (EngineHost.FrameStep).
        internal static float frameStep = 1f / 30f;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get { return unscaledTime; } }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = Mathf.Max(0f, value); }
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = frameStep;
            unscaledTime += frameStep;
            deltaTime = Mathf.Min(frameStep, maximumDeltaTime) * timeScaleValue;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }
    }
}
