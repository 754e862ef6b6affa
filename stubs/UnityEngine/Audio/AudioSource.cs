// Part of the engine stand-in (replaces Unity): AudioSource, which keeps its settings and plays its clip in time, silently.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip clipValue;
        [SerializeField] private AudioMixerGroup outputAudioMixerGroupValue;
        [SerializeField] private float volumeValue = 1f;
        [SerializeField] private float pitchValue = 1f;
        [SerializeField] private bool loopValue;
        [SerializeField] private bool muteValue;
        [SerializeField] private bool playOnAwakeValue = true;
        [SerializeField] private bool bypassReverbZonesValue;
        [SerializeField] private float maxDistanceValue = 500f;

        private bool playing;
        private bool paused;
        // The clip's position when it last started or was paused, and the real time it started then.
        private float position;
        private float startedAt;
        // The real time when the last one-shot sound ends.
        private float oneShotsEndAt;

        public AudioClip clip
        {
            get { return clipValue; }
            set { clipValue = value; }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return outputAudioMixerGroupValue; }
            set { outputAudioMixerGroupValue = value; }
        }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return pitchValue; }
            set { pitchValue = Mathf.Clamp(value, -3f, 3f); }
        }

        public bool loop
        {
            get { return loopValue; }
            set { loopValue = value; }
        }

        public bool mute
        {
            get { return muteValue; }
            set { muteValue = value; }
        }

        public bool playOnAwake
        {
            get { return playOnAwakeValue; }
            set { playOnAwakeValue = value; }
        }

        public bool bypassReverbZones
        {
            get { return bypassReverbZonesValue; }
            set { bypassReverbZonesValue = value; }
        }

        public float maxDistance
        {
            get { return maxDistanceValue; }
            set { maxDistanceValue = value; }
        }

        // Stops the clip once it has played to its end without looping, as the engine does.
        private void CatchUp()
        {
            if (playing && !paused && !loopValue && clipValue != null && Elapsed() >= clipValue.length)
            {
                playing = false;
                position = 0f;
            }
        }

        private float Elapsed()
        {
            return position + (Time.unscaledTime - startedAt) * Mathf.Abs(pitchValue);
        }

        /// <summary>The playing position in the clip, in seconds; it moves on with the frames while the clip plays.</summary>
        public float time
        {
            get
            {
                CatchUp();
                if (!playing || paused || clipValue == null)
                {
                    return position;
                }
                float length = clipValue.length;
                return loopValue && length > 0f ? Elapsed() % length : Elapsed();
            }
            set
            {
                position = clipValue != null ? Mathf.Clamp(value, 0f, clipValue.length) : value;
                startedAt = Time.unscaledTime;
            }
        }

        public bool isPlaying
        {
            get
            {
                CatchUp();
                return (playing && !paused) || Time.unscaledTime < oneShotsEndAt;
            }
        }

        /// <summary>Plays the clip from the position set, or from the start if it was playing already.</summary>
        public void Play()
        {
            if (clipValue == null)
            {
                return;
            }
            CatchUp();
            if (playing && !paused)
            {
                position = 0f;
            }
            playing = true;
            paused = false;
            startedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
        }

        public void Pause()
        {
            if (playing && !paused)
            {
                position = time;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (playing && paused)
            {
                paused = false;
                startedAt = Time.unscaledTime;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>Plays a clip once over whatever plays; the source counts as playing until it ends.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            float pitch = Mathf.Abs(pitchValue);
            if (pitch > 0f)
            {
                oneShotsEndAt = Mathf.Max(oneShotsEndAt, Time.unscaledTime + clip.length / pitch);
            }
        }
    }
}
