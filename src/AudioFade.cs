/*
 * Drives the volume of the AudioSource on this object through the ValueFade fade loop. With
 * startStop set, playback starts before a fade toward a goal above zero, and stops once a fade
 * ends at zero or below.
 */
using UnityEngine;

[AddComponentMenu("Fader/Audio")]
public class AudioFade : ValueFade
{
    [Tooltip("Stops audio after fading out and vice versa")]
    public bool startStop;

    private AudioSource audio;

    void Awake()
    {
        audio = GetComponent<AudioSource>();
    }

    protected override float GetValue()
    {
        return audio.volume;
    }

    protected override void SetValue(float value)
    {
        audio.volume = value;
    }

    protected override void OnBeginFade(float goal)
    {
        if (startStop && goal > 0 && !audio.isPlaying)
        {
            audio.Play();
        }
    }

    protected override void OnEndFade(float goal)
    {
        if (startStop && goal <= 0 && audio.isPlaying)
        {
            audio.Stop();
        }
    }
}
