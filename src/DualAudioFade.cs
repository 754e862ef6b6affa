/*
 * Crossfades two AudioSources with one ValueFade value: sourceA gets the value and sourceB its
 * complement, each scaled by its own volume setting. Without startStop, both sources play from
 * Start and only their volumes change. With startStop, a source is started before a fade toward it
 * and stopped once it is fully faded out.
 */
using UnityEngine;

[AddComponentMenu("Fader/DualAudio")]
public class DualAudioFade : ValueFade
{
    [Tooltip("Stops audio after fading out and vice versa")]
    public bool startStop;

    public AudioSource sourceA;
    public AudioSource sourceB;

    [Range(0f, 1f)]
    public float volumeA = 1f;
    [Range(0f, 1f)]
    public float volumeB = 1f;

    protected override void Init()
    {
        if (!startStop)
        {
            sourceA.Play();
            sourceB.Play();
        }
    }

    protected override float GetValue()
    {
        // Undoes the volumeA scaling applied in SetValue, e.g. volumeA 0.5 and sourceA.volume 0.25
        // read back as 0.5.
        return sourceA.volume / volumeA;
    }

    protected override void SetValue(float value)
    {
        sourceA.volume = value * volumeA;
        sourceB.volume = (1f - value) * volumeB;
    }

    protected override void OnBeginFade(float goal)
    {
        if (startStop)
        {
            if (goal > 0 && !sourceA.isPlaying)
            {
                sourceA.Play();
            }
            else if (goal < 1 && !sourceB.isPlaying)
            {
                sourceB.Play();
            }
        }
    }

    protected override void OnEndFade(float goal)
    {
        if (startStop)
        {
            if (goal <= 0 && sourceA.isPlaying)
            {
                sourceA.Stop();
            }
            if (goal >= 1 && sourceB.isPlaying)
            {
                sourceB.Stop();
            }
        }
    }
}
