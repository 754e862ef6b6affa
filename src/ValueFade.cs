using System.Collections;
using UnityEngine;

public abstract class ValueFade : MonoBehaviour // Generic base class for fading values
{
    // Start Action
    public enum StartAction // Determines what to do when the component starts
    {
        Nothing,
        FadeIn,
        FadeOut
    }

    public float speed; // How fast the fade moves
    public bool ignoreTimeScale; // Should the fade ignore Time.timeScale? Use this for pause screen fades
    [Range(0f, 1f)]
	public float min; // Minumum allowed value
    [Range(0f, 1f)]
	public float max = 1f; // Maximum allowed value

    private Coroutine fadeRoutine; // Current fade coroutine

    public StartAction onStart; // The OnStart behavior
    public float onStartDelay; // The delay before performing OnStart action

    // Derived classes define these functions to get and set the value being faded
    protected abstract float             GetValue    ();
    protected abstract void              SetValue    (float value);

    /// <summary>
    /// Every read and write goes through the subclass, which stores the actual state.
    /// </summary>
    private float value // The faded value
    {
        get { return GetValue(); }
        set { SetValue(value); }
    }

    // Keep settings non-negative
    void OnValidate()
    {
        speed = Mathf.Max(0f, speed);
        onStartDelay = Mathf.Max(0f, onStartDelay);
    }

    // Clamp the value and start OnStart action
    void Start()
    {
        // Init runs first because GetValue may need references it sets up.
        Init();
        // Brings the starting value inside min..max, which are meant to stay within 0..1.
        value = Mathf.Clamp(value, min, max);

        switch (onStart)
        {
            case StartAction.FadeIn:
                // Invoked by method name; renaming StartFadeIn or StartFadeOut breaks this without
                // a compile error.
                Invoke("StartFadeIn", onStartDelay);
                break;
            case StartAction.FadeOut:
                Invoke("StartFadeOut", onStartDelay);
                break;
        }
    }

    void OnDestroy()
    {
        Cleanup();
    }

    // Public methods
    public void SnapFadeIn()
    {
        // Both hooks run so start and stop side effects match a full fade.
        OnBeginFade(max);
        value = max;
        OnEndFade(max);
    }

    public void SnapFadeOut()
    {
        OnBeginFade(min);
        value = min;
        OnEndFade(min);
    }

    public void StartFadeIn()
    {
        StartFadeIn(null);
    }

    public void StartFadeIn(System.Action onDone)
    {
        StartFade(max, onDone);
    }

    public void StartFadeOut()
    {
        StartFadeOut(null);
    }

    public void StartFadeOut(System.Action onDone)
    {
        StartFade(min, onDone);
    }

    // Starts a coroutine to do the fade
    void StartFade(float goal, System.Action onDone)
    {
        if (fadeRoutine != null)
        {
            // Only one fade runs at a time; the stopped fade never calls its onDone or OnEndFade.
            StopCoroutine(fadeRoutine);
        }
        fadeRoutine = StartCoroutine(Fade(goal, onDone));
    }

    // Increments the value until it reaches the goal, then invokes OnEndFade
    IEnumerator Fade(float goal, System.Action onDone)
    {
        OnBeginFade(goal);
        // OnBeginFade runs at once, but the value first moves on the next frame.
        yield return null;
        while (!Mathf.Approximately(value, goal))
        {
            // Step per frame is delta time times speed: speed 0.5 takes 2 s to go from 0 to 1.
            value = Mathf.MoveTowards(value, goal, (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * speed);
            yield return null;
        }
        value = goal; // Ensure it matches the goal exactly
        OnEndFade(goal);
        if (onDone != null)
        {
            onDone();
        }
        fadeRoutine = null;
    }

    #region Virtual Interface
    // You can (optionally) define these functions in derived classes
    protected virtual void Init()
    {
    }

    protected virtual void Cleanup()
    {
    }

    protected virtual void OnBeginFade(float goal)
    {
    }

    protected virtual void OnEndFade(float goal)
    {
    }
    #endregion
}
