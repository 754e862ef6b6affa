// Part of the engine stand-in, and not Unity's API: the host's way to make the assets that the engine's API can't create.
using UnityEngine.Video;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>A video clip of so many frames at that rate (the host's placeholder for a video); it shows nothing.</summary>
        public static VideoClip CreateVideoClip(string name, ulong frameCount, double frameRate)
        {
            return new VideoClip { name = name, frameCountValue = frameCount, frameRateValue = frameRate };
        }
    }
}
