/*
 * Shows a fullscreen splash when one word or verb becomes associated with another. Each SetAndShow
 * overload stops running coroutines, fills in the texts and images, and resets element positions.
 * It then starts a fade-in and a slide that hands off to an endless floating loop, plays a sound,
 * raises an event and reports the window as opened. Update counts time while the content is
 * active; after a grace delay, a click starts the shrink-away coroutine, which stops everything,
 * hides the content and reports the window closed. All timing uses unscaled time, so the popup
 * animates even when game time is scaled or stopped.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NewAssociationPopup : MonoBehaviour {
    [SerializeField] private FullscreenWindowManager fullscreenWindowManager;
    [SerializeField] private GameObject content;
    [SerializeField] private Canvas canvas;
    [SerializeField] private IllustrationValues spriteBank;

    [SerializeField] private Text storyText;
    [SerializeField] private Text headerText;
    [SerializeField] private Text mainHeaderText;

    [SerializeField] private Image leftImage;
    [SerializeField] private Image rightImage;
    [SerializeField] private Image middleImage;

    [SerializeField] private Sprite wordBackgroundSprite;
    [SerializeField] private Sprite verbBackgroundSprite;

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float fadeTimeInSec = 2f;
    [SerializeField] private float animationSpeed = 3f;
    [SerializeField] private AnimationCurve animationCurve;
    [SerializeField] private float disepearSpeed = 5f;

    [Header("TRANSFORM POINTS")]
    [SerializeField] private Transform leftImageStart;
    [SerializeField] private Transform leftImageEnd;
    [SerializeField] private Transform rightImageStart;
    [SerializeField] private Transform rightImageEnd;
    [SerializeField] private Transform middleImageStart;
    [SerializeField] private Transform middleImageEnd;
    [SerializeField] private Transform headerStart;
    [SerializeField] private Transform headerEnd;
    [SerializeField] private Transform mainHeaderStart;
    [SerializeField] private Transform mainHeaderEnd;
    [SerializeField] private Transform storyStart;
    [SerializeField] private Transform storyEnd;
    [SerializeField] private Transform disepearEnd;

    [Header("WAVE OFFSETS")]
    [SerializeField] private Vector3 leftImageOffset;
    [SerializeField] private Vector3 rightImageOffset;
    [SerializeField] private Vector3 middleImageOffset;
    [SerializeField] private Vector3 headerOffset;
    [SerializeField] private Vector3 storyOffset;
    [SerializeField] private Vector3 mainHeaderOffset;
    [SerializeField] private float waveSpeed = 0.5f;
    [SerializeField] private float canBeCanceledAfter = 1f;

    /// <summary>
    /// Seconds since the popup was shown, reset by SetAndShow and compared against
    /// canBeCanceledAfter.
    /// </summary>
    private float timer;
    /// <summary>
    /// Phase of the floating sine wave, reset so each showing starts the float from the end points.
    /// </summary>
    private float sinWave;
    private RectTransform contentRectTrans;

    public void SetAndShow(Word from, Word to, string story) {
        // Stops a previous showing's fade, slide or float, so no two coroutines move the same
        // transforms.
        StopAllCoroutines();
        // The cast yields null if content has no RectTransform, and ResetTransforms and Disepear
        // would then throw.
        contentRectTrans = content.transform as RectTransform;

        content.SetActive(true);
        timer = 0;
        sinWave = 0;
     
        canvasGroup.alpha = 0;

        storyText.text = "\"" + story + "\"";
        // Word names go straight from the enum, uppercased, while the verb overload goes through
        // localization.
        headerText.text = $"{from.ToString().ToUpper()} was associated with {to.ToString().ToUpper()}";
        leftImage.sprite = spriteBank.GetIllustrationFromWord(from);
        rightImage.sprite = spriteBank.GetIllustrationFromWord(to);
        middleImage.sprite = wordBackgroundSprite;

        // Runs before PlayAnimation so the slide starts from the start points; it also undoes the
        // anchor and scale changes left by a previous Disepear.
        ResetTransforms();

        StartCoroutine(Fade(true));
        StartCoroutine(PlayAnimation());

        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.associationSplash);
        EventManager.Invoke(GameEvents.CommandmentEvent.OnCommandmentEvent(GameEvents.CommandmentEvent.CommandmentEvntType.NewAssociation));

        fullscreenWindowManager.OnWindowOpened(gameObject);
    }

    public void SetAndShow(Verb from, Verb to, string story) {
        StopAllCoroutines();
        contentRectTrans = content.transform as RectTransform;

        content.SetActive(true);
        timer = 0;
        sinWave = 0;

        canvasGroup.alpha = 0;

        storyText.text = "\"" + story + "\"";
        // Localized verb names are looked up by keys built from the uppercased enum names.
        headerText.text = $"{LocalizationUtility.GetTextValue($"VERB_NAME_{from.ToString().ToUpper()}")} was associated with {LocalizationUtility.GetTextValue($"VERB_NAME_{to.ToString().ToUpper()}")}";
        leftImage.sprite = spriteBank.GetIllustrationFromVerb(from);
        rightImage.sprite = spriteBank.GetIllustrationFromVerb(to);
        middleImage.sprite = verbBackgroundSprite;

        ResetTransforms();

        StartCoroutine(Fade(true));
        StartCoroutine(PlayAnimation());

        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.associationSplash);
        EventManager.Invoke(GameEvents.CommandmentEvent.OnCommandmentEvent(GameEvents.CommandmentEvent.CommandmentEvntType.NewAssociation));
        fullscreenWindowManager.OnWindowOpened(this.gameObject);
    }

    private void Update() {
        if (!content.activeSelf) {
            return;
        }
        timer += Time.unscaledDeltaTime;
        // Clicks in the first canBeCanceledAfter seconds are ignored.
        if (canBeCanceledAfter < timer && Input.GetMouseButtonDown(0)) {
            TutorialFlags.Set(TutorialFlags.Flag.AssociationClicked);
            StartCoroutine(Disepear());
        }
    }

    private IEnumerator Fade(bool fadeIn) {
        float fromAlpha = fadeIn ? 0f : 1f;
        float toAlpha = fadeIn ? 1f : 0f;
        float alpha = fromAlpha;
        float fraction = 0f;
        while (fraction < 1f) {
            // A fade time of zero or less jumps to the target alpha in one frame instead of
            // dividing by zero.
            if (fadeTimeInSec > 0f) {
                fraction += Time.unscaledDeltaTime / fadeTimeInSec;
            } else {
                fraction = 1f;
            }
            // Mathf.Lerp clamps, so a fraction that overshoots on the last frame still lands
            // exactly on the target alpha.
            alpha = Mathf.Lerp(fromAlpha, toAlpha, fraction);
            canvasGroup.alpha = alpha;
            yield return null;
        }
    }

    private void ResetTransforms() {
        contentRectTrans.anchorMax = new Vector2(1, 1);
        contentRectTrans.anchorMin = new Vector2(0, 0);
        contentRectTrans.anchoredPosition = Vector2.zero;
        content.transform.localScale = new Vector3(1, 1, 1);

        leftImage.transform.position = leftImageStart.position;
        rightImage.transform.position = rightImageStart.position;
        middleImage.transform.position = middleImageStart.position;
        headerText.transform.position = headerStart.position;
        storyText.transform.position = storyStart.position;
    }

    private IEnumerator PlayAnimation() {
        // Pixel snapping stays off through the slide and float, and is only turned back on at the
        // end of Disepear.
        canvas.pixelPerfect = false;
        float fraction = 0f;
        while (fraction < 1f) {
            float t = Time.unscaledDeltaTime * animationSpeed;
            // The curve scales the step size, so it sets the speed at each point rather than
            // easing the position; where it evaluates to zero the fraction stops growing. e.g.
            // speed 3 at 60 fps with a curve value of 1 advances about 0.05 per frame, roughly 20
            // frames.
            fraction += t * animationCurve.Evaluate(fraction);
            leftImage.transform.position = Vector3.Lerp(leftImageStart.position, leftImageEnd.position, fraction);
            rightImage.transform.position = Vector3.Lerp(rightImageStart.position, rightImageEnd.position, fraction);
            middleImage.transform.position = Vector3.Lerp(middleImageStart.position, middleImageEnd.position, fraction);
            headerText.transform.position = Vector3.Lerp(headerStart.position, headerEnd.position, fraction);
            storyText.transform.position = Vector3.Lerp(storyStart.position, storyEnd.position, fraction);
            mainHeaderText.transform.position = Vector3.Lerp(mainHeaderStart.position, mainHeaderEnd.position, fraction);
            yield return null;
        }
        // The endless float starts only after the slide completes and runs until
        // StopAllCoroutines.
        StartCoroutine(FloatAround());
    }

    private IEnumerator Disepear() {
        // Move to center
        contentRectTrans.anchorMax = new Vector2(0.5f, 0.5f);
        contentRectTrans.anchorMin = new Vector2(0.5f, 0.5f);

        Vector3 from = contentRectTrans.position;
        float fraction = 0f;
        while (fraction < 1f) {
            // e.g. disepearSpeed 5 finishes the shrink in about 0.2 seconds.
            fraction += Time.unscaledDeltaTime * disepearSpeed;
            content.transform.position = Vector3.Lerp(from, disepearEnd.position, fraction);
            content.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, fraction);
            yield return null;
        }
        // Also ends the float loop, so nothing keeps moving the content once it is hidden.
        StopAllCoroutines();
        canvas.pixelPerfect = true;
        content.SetActive(false);
        fullscreenWindowManager.OnWindowClosed(gameObject);
        // Clears the tutorial flag that was set by the dismissing click, now that the popup is
        // fully gone.
        TutorialFlags.Clear(TutorialFlags.Flag.AssociationClicked);
    }

    private IEnumerator FloatAround() {
        while (true) {
            sinWave += Time.unscaledDeltaTime * waveSpeed;
            float sin = Mathf.Sin(sinWave);
            // Each offset is that element's swing amplitude around its end point; at sin = -1 the
            // element sits one offset away on the opposite side.
            leftImage.transform.position = leftImageEnd.transform.position + leftImageOffset * sin;
            rightImage.transform.position = rightImageEnd.transform.position + rightImageOffset * sin;
            middleImage.transform.position = middleImageEnd.transform.position + middleImageOffset * sin;
            headerText.transform.position = headerEnd.transform.position + headerOffset * sin;
            storyText.transform.position = storyEnd.transform.position + storyOffset * sin;
            mainHeaderText.transform.position = mainHeaderEnd.transform.position + mainHeaderOffset * sin;
            yield return null;
        }
    }

}
