/*
 * Shows and hides a UI element through its CanvasGroup, either at once or by fading alpha over a
 * given time. The fade runs in scaled or unscaled time. Show and Hide set the target state,
 * optionally switch interactable and raycast blocking, and start the fade timer that Update
 * advances. With enableDisableGameObject set, the GameObject is deactivated when a fade-out
 * finishes or on an instant hide. Awake applies onByDefault.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupController : MonoBehaviour 
{
    private enum FadeState
    {
        In,
        Out
    }

    public enum TimeType
    {
        Normal,
        Unscaled
    }

    public bool enableDisableGameObject;
    public bool onByDefault = true;
    public bool automaticControlInteraction = true;
    public TimeType deltaTimeType = TimeType.Unscaled;

    private CanvasGroup canvasGroup;
    private Timer fadeTimer = new Timer();
    private bool shown;
    private bool fadeActive;
    private FadeState fadeState;

    public bool interactable 
    {
        get { return canvasGroup != null ? canvasGroup.interactable : false; }
        set 
        {
            if (canvasGroup != null)
                canvasGroup.interactable = value;
        }
    }

    public bool blocksRaycasts 
    {
        get { return canvasGroup != null ? canvasGroup.blocksRaycasts : false; }
        set 
        {
            if (canvasGroup != null)
                canvasGroup.blocksRaycasts = value;
        }
    }

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        if (onByDefault)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    private void Update()
    {
        if (fadeActive)
        {
            if (canvasGroup)
            {
                // Alpha follows the timer's progress: it ramps from 0 to 1 on a fade in and from 1
                // to 0 on a fade out.
                canvasGroup.alpha = fadeState == FadeState.In ?
                    fadeTimer.GetPercentDone() :
                    1 - fadeTimer.GetPercentDone();
            }

            if (fadeTimer.AddTime(GetAppropriateDeltaTime()))
            {
                fadeActive = false;
                // The final alpha is snapped to exactly 1 or 0, because the last in-loop alpha was
                // computed before this frame's time was added.
                canvasGroup.alpha = fadeState == FadeState.In ? 1 : 0;
                if (fadeState == FadeState.Out) {
                    EnableDisableCheck();
                }
            }
        }
    }

    public void Show(float p_fadeInTime = 0)
    {
        if (canvasGroup)
        {
            shown = true;

            if (automaticControlInteraction)
            {
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;
            }

            // A time of zero shows at once. Any other time starts a fade from alpha 0.
            if (p_fadeInTime == 0)
            {
                fadeActive = false;
                canvasGroup.alpha = 1;
                fadeState = FadeState.In;
            }
            else
            {
                fadeActive = true;
                canvasGroup.alpha = 0;
                fadeState = FadeState.In;
                fadeTimer.delay = p_fadeInTime;
                fadeTimer.Reset();
            }
            // This runs for both the instant and the faded show, so a deactivated object is
            // switched back on before its fade begins.
            EnableDisableCheck();
        }
        else
        {
            // Before Awake there is no CanvasGroup yet. Only onByDefault affects the result,
            // because Awake then calls Show or Hide with no fade time.
            fadeActive = true;
            fadeState = FadeState.In;
            fadeTimer.delay = p_fadeInTime;
            fadeTimer.Reset();
            onByDefault = true;
        }
    }

    public void Hide(float p_fadeOutTime = 0)
    {
        if (canvasGroup)
        {
            shown = false;

            if (automaticControlInteraction)
            {
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }

            if (p_fadeOutTime == 0)
            {
                fadeActive = false;
                fadeState = FadeState.Out;
                canvasGroup.alpha = 0;
                // An instant hide deactivates the object here. A faded hide leaves this to Update
                // once the fade ends.
                EnableDisableCheck();
            }
            else
            {
                fadeActive = true;
                canvasGroup.alpha = 1;
                fadeState = FadeState.Out;
                fadeTimer.delay = p_fadeOutTime;
                fadeTimer.Reset();
            }
        }
        else
        {
            fadeActive = true;
            fadeState = FadeState.Out;
            fadeTimer.delay = p_fadeOutTime;
            fadeTimer.Reset();
            onByDefault = false;
        }
    }

    private void EnableDisableCheck() {
        if (enableDisableGameObject) {
            bool p_isActive = fadeState == FadeState.In;

            canvasGroup.gameObject.SetActive(p_isActive);
        }
    }

    private float GetAppropriateDeltaTime()
    {
        return deltaTimeType == TimeType.Normal ? Time.deltaTime : Time.unscaledDeltaTime;
    }

    public bool IsShown
    {
        get { return shown; }
    }

    public bool IsFadeActive
    {
        get { return fadeActive; }
    }
}
