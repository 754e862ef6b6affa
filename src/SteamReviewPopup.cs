/*
 * Popup that logs a warning and deactivates itself in Awake; when something activates it again, it
 * pulses its scale each frame around the scale it had on enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Behaviors;
using Behaviors.Unscaled;
using System;

public class SteamReviewPopup : MonoBehaviour
{
    public Button closeButton;
    public Button openURLButton;

    [Space]
    public float hoursPlayedBeforeEnable = 5;

    [Space]
    public float animationRate = 1f;
    public float animationMagnitude = 1f;
    public Func<Vector3> ScaleAnimation { get; private set; }

    private void Awake()
    {
        Debug.LogWarning("Warning: SteamReviewPopup is used while not in the Steam build");
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        var time = Behaviors.Unscaled.Behavior.Time;

        var originalScale = transform.localScale;

        // Adds sin(time * animationRate) * animationMagnitude to every axis, so with magnitude 1
        // the scale swings from the original minus 1 to the original plus 1.
        ScaleAnimation = () => originalScale + Mathf.Sin(time() * animationRate) * Vector3.one * animationMagnitude;
    }

    private void Update()
    {
        transform.localScale = ScaleAnimation();
    }
}
