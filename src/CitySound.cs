/*
 * Keeps a city's looping ambience on its AudioSource, chosen once in Awake from whether the City
 * has a harbor, and swaps it for a raid clip and back. Each swap compares against the current
 * clip, so repeated calls do not restart playback.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[DisallowMultipleComponent]
public class CitySound : MonoBehaviour
{
    private AudioSource _audioSource;
    private AudioClip _defaultClip;

    void Awake ()
    {
        _audioSource = GetComponent<AudioSource> ();

        // City is read without a null check, so it must be on the same GameObject.
        City city = GetComponent<City>();
        _defaultClip = city.HasHarbor ? GlobalSFXStore.Store.environmentHarbour : GlobalSFXStore.Store.cityAmbience;
        _audioSource.clip = _defaultClip;

        if (_defaultClip != null)
        {
            _audioSource.Play();
        }
    }

    public void PlayTraitRevealed ()
    {
        _audioSource.PlayOneShot (GlobalSFXStore.Store.cityTraitReveal);
    }

    public void PlayRaidAmbience()
    {
        AudioClip clip = GlobalSFXStore.Store.environmentCityRaided;

        if(clip != _audioSource.clip)
        {
            _audioSource.Stop();
            _audioSource.clip = clip;
            _audioSource.Play();
        }
    }

    public void StopRaidAmbience()
    {
        if(_defaultClip != _audioSource.clip)
        {
            _audioSource.Stop();

            // With a null default clip the source stays stopped but still holds the raid clip.
            if (_defaultClip != null)
            {
                _audioSource.clip = _defaultClip;
                _audioSource.Play();
            }
        }
    }
}
