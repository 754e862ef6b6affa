/*
 * Scene singleton for sound effects. Awake removes duplicate players, keeps the required
 * AudioSource for unpitched one-shots and adds three more sources on the same mixer group for
 * pitched playback. PlayRandomPitch reuses the first idle pitched source with a random pitch and
 * adds a source when all are busy, so the pool only grows.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SFXPlayer : MonoBehaviour
{
    public static SFXPlayer Instance
    {
        get
        {
            // Falls back to a scene search when accessed before Awake has run or after the
            // instance was destroyed.
            if (_instance == null)
            {
                _instance = FindObjectOfType<SFXPlayer>();
            }

            return _instance;
        }
    }

    static SFXPlayer _instance = null;

    AudioSource audioSource;
    List<AudioSource> pitchedAudioSources;
    
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            // Destroys the whole GameObject of the duplicate, not just this component.
            Destroy(gameObject);
            return;
        }

        _instance = this;

        audioSource = GetComponent<AudioSource>();

        pitchedAudioSources = Memory.New<List<AudioSource>>();

        for (int i = 0; i < 3; i++)
        {
            var source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.outputAudioMixerGroup = audioSource.outputAudioMixerGroup;
            pitchedAudioSources.Add(source);
        }
    }

    public void PlayOneShot(AudioClip clip, float volume = 1f)
    {
        audioSource.PlayOneShot(clip, volume);
    }

    public void PlaySelectObjectOneShot(AudioClip clip, float volume = 1f, bool pitch = false)
    {
        // The pitched path uses a wider range, 0.8 to 1.2, than the PlayRandomPitch defaults.
        if(pitch)
            PlayRandomPitch(clip, 0.8f, 1.2f, volume);
        else
            audioSource.PlayOneShot(clip, volume);
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void PlayRandomPitch(AudioClip clip, float minPitch = 0.9f, float maxPitch = 1.1f, float volume = 1f)
    {
        if(pitchedAudioSources.Count == 0)
        {
            AddPitchedAudioSourceToList(clip, minPitch, maxPitch, volume).Play();
        }

        foreach(AudioSource source in pitchedAudioSources)
        {
            if(!source.isPlaying)
            {
                source.clip = clip;
                source.volume = volume;
                source.pitch = Random.Range(minPitch, maxPitch);
                source.Play();

                return;
            }
        }

        AddPitchedAudioSourceToList(clip, minPitch, maxPitch, volume).Play();
    }

    /// <summary>
    /// Configures the source but does not play it; callers start it.
    /// </summary>
    AudioSource AddPitchedAudioSourceToList(AudioClip clip, float minPitch, float maxPitch, float volume = 1f)
    {
        var source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.outputAudioMixerGroup = audioSource.outputAudioMixerGroup;
        source.clip = clip;
        source.volume = volume;
        source.pitch = Random.Range(minPitch, maxPitch);

        pitchedAudioSources.Add(source);

        return source;
    }
}
