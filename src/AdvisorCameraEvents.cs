/*
 * Tracks a camera transition: OnTransitioning sets IsTransitioning and OnTransitionDone clears it.
 */
using UnityEngine;

public class AdvisorCameraEvents : MonoBehaviour
{
    public bool IsTransitioning { get; private set; }

    private void OnTransitionDone()
    {
        IsTransitioning = false;
    }

    private void OnTransitioning()
    {
        IsTransitioning = true;
    }
}
