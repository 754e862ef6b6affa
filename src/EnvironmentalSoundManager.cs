using UnityEngine;

/// <summary>
/// The ambient sounds of the overworld. They fade out while the view is down in the underworld and
/// fade back in when it returns.
/// </summary>
public class EnvironmentalSoundManager : MonoBehaviour
{
    [SerializeField]
    private AudioFade[] worldSounds;

    private bool inUnderworld;

    public bool isInUnderworld
    {
        get { return inUnderworld; }
        set
        {
            inUnderworld = value;
            foreach (AudioFade sound in worldSounds)
            {
                if (inUnderworld)
                    sound.StartFadeOut();
                else
                    sound.StartFadeIn();
            }
        }
    }
}
