/*
 * Shows a trait's name, need icon and alignment colors in a floating popup. The popup drifts
 * upward, fades in, stays, fades out and then destroys its own GameObject. Enabling it resets
 * position and alpha and starts the sequence with the default timings. Init sets the visuals and
 * new timings and restarts the sequence, which is the only way those timings take effect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RevealTraitReaction : MonoBehaviour {
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("Texts")]
    [SerializeField] private Text titleText;

    [Header("Images")]
    [SerializeField] private Image needBackgroundImage;
    [SerializeField] private Image needImage;

    [Header("Icon Colors")]
    [SerializeField] private Color positiveIconColor;
    [SerializeField] private Color neutralIconColor;
    [SerializeField] private Color negativeIconColor;


    // Private vars	
    private Vector3 localOriginPos;
    /// <summary>
    /// Local units per second, applied in MoveTransform through all three phases.
    /// </summary>
    private float upwardVelocity = 1;
    private float fadeTime = 1f;
    private float lifeTime = 6f;

    private void Awake() {
        localOriginPos = transform.localPosition;
    }

    private void ResetGraphics() {
        transform.localPosition = localOriginPos;
        canvasGroup.alpha = 0;
    }

    private void OnEnable() {
        ResetGraphics();
        StartCoroutine(
        ShowPopup(() => {
            Destroy(this.gameObject);
        }));
    }

    public void Init(CityTrait trait, float lifeTime, float fadeTime, float upwardVelocity) {
        this.lifeTime = lifeTime;
        this.fadeTime = fadeTime;
        this.upwardVelocity = upwardVelocity;

        UpdateVisual(trait);

        // Replaces the sequence started by OnEnable so it restarts at zero time with the new
        // timings; position and alpha are not reset here.
        StopAllCoroutines();
        StartCoroutine(
        ShowPopup(() => {
            Destroy(this.gameObject);
        }));
    }

    public void UpdateVisual(CityTrait trait) {
        titleText.text = trait.name;
        needImage.sprite = Values.cityTraits.GetSpriteByNeed(trait.affectedNeed);
        needBackgroundImage.color = GetIconColorByAlignment(trait.alignment);
        titleText.color = Values.commandment.GetColorByAlignment(trait.alignment);
    }

    private void MoveTransform() {
        // Uses unscaled time, so the drift continues when game time is scaled.
        transform.localPosition += new Vector3(0, upwardVelocity * Time.unscaledDeltaTime);
    }

    private IEnumerator ShowPopup(System.Action onDone) {

        // Fade in
        float currentTime = 0f;
        // A fadeTime of zero skips this loop entirely, because the condition fails at once.
        while (currentTime < fadeTime) {
            currentTime += Time.unscaledDeltaTime;
            float fraction = currentTime / fadeTime;
            canvasGroup.alpha = fraction;
            MoveTransform();
            yield return null;
        }
        currentTime = 0;

        // Living
        while (currentTime < lifeTime) {
            currentTime += Time.unscaledDeltaTime;
            MoveTransform();
            yield return null;
        }
        currentTime = 0f;

        // Fade out
        while (currentTime < fadeTime) {
            currentTime += Time.unscaledDeltaTime;
            float fraction = currentTime / fadeTime;
            canvasGroup.alpha = 1 - fraction;
            MoveTransform();
            yield return null;
        }

        onDone.SafeInvoke();
    }

    public Color GetIconColorByAlignment(TraitAlignment alignment) {
        switch (alignment) {
            case TraitAlignment.Neutral:  return neutralIconColor;
            case TraitAlignment.Positive: return positiveIconColor;
            case TraitAlignment.Negative: return negativeIconColor;
        }

        // An alignment outside the three cases gets white.
        return Color.white;
    }
}
