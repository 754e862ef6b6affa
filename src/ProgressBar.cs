/*
 * Fills an Image to a clamped 0..1 amount and keeps an optional edge marker at the fill level,
 * scaled from minScale up to 1. When animate is set, changes are tweened over duration in unscaled
 * time along curve, and a new request stops the running tween. actualFillAmount holds the
 * displayed amount and is where each tween starts, so an interrupted tween continues from mid-way.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour, IProgressDisplay
{
    [SerializeField] Image fill;
    [SerializeField] RectTransform fillBounds;

    [Header("Marker")]
    [SerializeField] RectTransform edgeMarker;
    [SerializeField] Image edgeImage;
    /// <summary>
    /// Marker scale at fill 0; it grows linearly to 1 at full fill.
    /// </summary>
    [SerializeField] float minScale;

    [Header("Animation")]
    [SerializeField] bool animate;
    [SerializeField] float duration;
    [SerializeField] AnimationCurve curve;

    private float actualFillAmount;
    private Coroutine animationRoutine;

    void Awake()
    {
        SetDirect(0.0f);
    }

    public void Set(float f)
    {
        // Within 0.001 of the displayed amount and not animating means nothing would change. While
        // a tween runs, it restarts even toward the same target.
        if (MathfExt.Approximately(f, actualFillAmount, 0.001f) && animationRoutine == null)
            return;

        if (animate)
        {
            if (animationRoutine != null)
            { StopCoroutine(animationRoutine); }
            animationRoutine = StartCoroutine(DoMoveToValue(f));
        }
        else
        {
            SetDirect(f);
        }
    }

    /// <summary>
    /// The sprite is swapped immediately even when the fill animates; the Tooltip text changes only
    /// for non-empty text.
    /// </summary>
    public void Set(float f, Sprite sprite, string p_text = "")
    {
        if (animate)
        {
            SetSprite(sprite);
            if (!MathfExt.Approximately(f, actualFillAmount, 0.001f) || animationRoutine != null)
            {
                if (animationRoutine != null)
                { StopCoroutine(animationRoutine); }
                animationRoutine = StartCoroutine(DoMoveToValue(f));
            }
        }
        else
        {
            SetDirect(f, sprite);
        }

        if (p_text.Length > 0)
        {
            var tooltip = GetComponent<Tooltip>();
            if (tooltip)
            {
                tooltip.text = p_text;
            }
        }
    }

    private void SetDirect(float f)
    {
        SetFill(f);
    }

    private void SetDirect(float f, Sprite sprite)
    {
        SetSprite(sprite);
        SetFill(f);
    }

    private void SetSprite(Sprite sprite)
    {
        if (edgeImage)
        {
            edgeImage.sprite = sprite;
        }
    }

    private void SetFill(float f)
    {
        if (!fill)
            return;
        
        actualFillAmount = Mathf.Clamp01(f);
        fill.fillAmount = actualFillAmount;

        if (fillBounds != null && edgeMarker != null)
        {
            // Anchors place the marker at height f across the full width: f = 0.5 puts it at
            // mid-height with a scale halfway between minScale and 1.
            anchorMin.Set(0, f);
            anchorMax.Set(1, f);
            edgeMarker.anchorMin = anchorMin;
            edgeMarker.anchorMax = anchorMax;

            edgeMarker.localScale = Vector3.Lerp(minScale * Vector3.one, Vector3.one, f);
        }
    }

    /// <summary>
    /// Cancels any tween and snaps straight to empty.
    /// </summary>
    public void StopReset()
    {
        if (animationRoutine != null)
        { StopCoroutine(animationRoutine); }
        SetDirect(0.0f);
    }

    /// <summary>
    /// Uses unscaled time, so the tween still runs when Time.timeScale is 0. The final SetDirect
    /// lands exactly on the target, and the cleared handle tells Set that no tween is running.
    /// </summary>
    private IEnumerator DoMoveToValue(float to)
    {
        float from = actualFillAmount;
        float t = 0.0f;
        float endTime = Time.unscaledTime + duration;

        while (Time.unscaledTime < endTime) {
            // Progress from elapsed unscaled time: with duration 0.5 and 0.2 s elapsed, remaining
            // 0.3 gives t = 1 - 0.6 = 0.4.
            t = 1.0f - Mathf.Clamp01((endTime - Time.unscaledTime) / duration);
            SetDirect(Mathf.Lerp(from, to, curve.Evaluate(t)));
            yield return null;
        }

        SetDirect(to);
        animationRoutine = null;
    }

    /// <summary>
    /// Kept as fields and refilled with Set on each fill change, then assigned to the marker.
    /// </summary>
    Vector2 anchorMin = Vector2.zero, anchorMax = Vector2.zero;
}
