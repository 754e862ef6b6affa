/*
 * Plays an embark clip each time the object is enabled, then a sail-flap clip whenever accumulated
 * frame time passes 15 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BoatAudio : MonoBehaviour
{
    private AudioSource audioSource;
    private float timer;


    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        AudioClip clip = GlobalSFXStore.Store.boatEmbark;

        if (clip != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }
    void Update()
    {
        timer += Time.deltaTime;
        // Resetting to zero instead of subtracting 15 drops whatever time was left over from the
        // frame that crossed the limit.
        if (timer > 15)
        {
            timer = 0f;
            //Play the sail flap sounds
            audioSource.PlayOneShot(GlobalSFXStore.Store.boatSailFlap);
        }
    }
}
