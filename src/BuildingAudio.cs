/*
 * Drives one building's sounds through its AudioSource: a type-dependent appear clip,
 * tier-specific monument-completion clips and a looping festival ambience. The source starts muted
 * while the loading screen is active and is unmuted by a loading-screen-finished handler
 * subscribed in OnEnable, so buildings created during loading stay silent until it ends.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BuildingAudio : MonoBehaviour
{
    private enum Building
    {
        DistrictHut,
        DeathHut,
        Monument
    }

    [SerializeField]
    private Building buildingType;

    public AudioSource AudioSource
    {
        get;
        private set;
    }
    private AudioClip clip;

    void Awake()
    {
        AudioSource = GetComponent<AudioSource>();
        SetClip();
    }

    void Start()
    {
        // Start runs after Awake, so clip is already chosen; a building muted here skips its
        // appear sound entirely, because UnMute only clears the mute and does not replay it.
        AudioSource.mute = LoadingScreen.isActive;
        if(!AudioSource.mute)
        {
            PlayAppear();
        }
    }

    void OnDisable()
    {
        // The handler is removed only while Map.current is set.
        if (Map.current)
        {
            LoadingScreen.onLoadScreenFinished -= UnMute;
        }
    }

    void OnEnable()
    {
        LoadingScreen.onLoadScreenFinished += UnMute;
    }

    void SetClip()
    {

        // Maps the serialized type to a clip: DeathHut gets the hut-build clip, DistrictHut the
        // hut-collapse clip. With no matching case, clip stays null and PlayAppear plays nothing.
        switch (buildingType)
        {
            case Building.DeathHut:
                clip = GlobalSFXStore.Store.buildingHutBuild;
                break;
            case Building.DistrictHut:
                clip = GlobalSFXStore.Store.buildingHutCollapse;
                break;
            case Building.Monument:
                clip = GlobalSFXStore.Store.monumentBuiltRising;
                break;
        }
    }

    public void PlayAppear()
    {
        if (AudioSource != null && clip != null && !AudioSource.mute)
        {
            AudioSource.PlayOneShot(clip);
        }
    }

    public void PlayMonumentAppear(int tier)
    {
        if (AudioSource != null)
        {
            AudioClip completedClip = null;
            // tier is zero-based: 0 plays the tier-1 clip and 2 the tier-3 clip; any other value
            // leaves completedClip null and nothing plays.
            switch (tier)
            {
                case 0:
                    completedClip = GlobalSFXStore.Store.monumentCompletedTier1;
                    break;
                case 1:
                    completedClip = GlobalSFXStore.Store.monumentCompletedTier2;
                    break;
                case 2:
                    completedClip = GlobalSFXStore.Store.monumentCompletedTier3;
                    break;
                default:
                    break;
            }
            if (completedClip != null)
            {
                AudioSource.PlayOneShot(completedClip);
            }
        }
    }

    public void ToggleFestivalAmbience(bool play)
    {
        // Every call reassigns the clip and loop flag, replacing whatever clip the source held
        // before, so Stop halts that source's playback.
        AudioSource.clip = GlobalSFXStore.Store.festivalAmbience;
        AudioSource.loop = true;

        if (play)
        {
            AudioSource.Play();
        }
        else
        {
            AudioSource.Stop();
        }
    }

    void UnMute()
    {
        if (AudioSource != null)
        {
            AudioSource.mute = false;
        }
    }
}
