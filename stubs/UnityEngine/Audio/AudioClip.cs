// Part of the engine stand-in (replaces Unity): AudioClip, a sound's length and sample data layout; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private int samplesValue;
        [SerializeField] private int channelsValue = 1;
        [SerializeField] private int frequencyValue = 44100;

        private AudioClip() { }

        /// <summary>A silent clip of so many samples a channel at that frequency (the host's placeholder for a sound).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samplesValue = lengthSamples, channelsValue = channels, frequencyValue = frequency };
        }

        /// <summary>The length in seconds.</summary>
        public float length { get { return frequencyValue > 0 ? (float)samplesValue / frequencyValue : 0f; } }
    }
}
