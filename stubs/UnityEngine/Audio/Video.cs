// Part of the engine stand-in (replaces Unity): VideoPlayer, which plays its clip's frames in time without showing them, and VideoClip.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        [SerializeField] internal ulong frameCountValue;
        [SerializeField] internal double frameRateValue = 30d;

        internal VideoClip() { }

        /// <summary>The length in seconds.</summary>
        public double length { get { return frameRateValue > 0d ? frameCountValue / frameRateValue : 0d; } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        [SerializeField] private VideoClip clipValue;

        private bool playing;
        // The frame when it last started or was paused or set, and the real time it started then.
        private long startFrame;
        private float startedAt;

        public VideoClip clip
        {
            get { return clipValue; }
            set
            {
                clipValue = value;
                playing = false;
                startFrame = 0;
            }
        }

        public ulong frameCount { get { return clipValue != null ? clipValue.frameCountValue : 0; } }

        public float frameRate { get { return clipValue != null ? (float)clipValue.frameRateValue : 0f; } }

        /// <summary>The frame shown: it moves on with real time while the clip plays, and stays on the last one at the end.</summary>
        public long frame
        {
            get
            {
                if (!playing || clipValue == null)
                {
                    return startFrame;
                }
                long f = startFrame + (long)((Time.unscaledTime - startedAt) * clipValue.frameRateValue);
                return System.Math.Min(f, (long)clipValue.frameCountValue - 1);
            }
            set
            {
                startFrame = value;
                startedAt = Time.unscaledTime;
            }
        }

        public void Play()
        {
            if (clipValue == null || playing)
            {
                return;
            }
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Pause()
        {
            if (playing)
            {
                startFrame = frame;
                playing = false;
            }
        }
    }
}
