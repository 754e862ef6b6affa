// Part of the engine stand-in (replaces Unity): AudioMixer, which keeps the values of its exposed parameters, and AudioMixerGroup.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter: the stand-in's mixers expose every name asked for.</summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }

    public class AudioMixerGroup : Object { }
}
