/*
 * Plays the Animator's "Appear" trigger on enable when playOnEnable is set, and offers manual
 * Appear and Disappear triggers.
 */
using UnityEngine;

public class BuildingAnimation : MonoBehaviour {
    public Animator animator;
    public bool playOnEnable = true;

    void OnEnable()
    {
        if (playOnEnable)
        {
            Appear();
        }
    }

    public void Appear()
    {
        animator.SetTrigger("Appear");
    }

    public void Disappear()
    {
        animator.SetTrigger("Disappear");
    }
}
