/*
 * Fires the Animator's "Jump" trigger once more than 30 seconds have built up, and plays a splash
 * particle system chosen by index.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Whale : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] particleSystems;

    private Animator animator;

    private float jumpTimer = 0;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }
    
    public void ActivateWaterSplash(int particleSystemIndex)
    {
        particleSystems[particleSystemIndex].Play();
    }

    void Update()
    {
        jumpTimer += Time.deltaTime;

        if (jumpTimer > 30)
        {
            animator.SetTrigger("Jump");

            // Resets to zero, so any time over 30 seconds is dropped rather than carried into the
            // next interval.
            jumpTimer = 0;
        }
    }
}
