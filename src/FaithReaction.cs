/*
 * A floating faith reaction badge that fades in, stays for its lifetime, fades out and then
 * destroys itself, drifting upward the whole time. Init must run before the first Update, because
 * it creates the lifeTimer that Update reads. All timing uses unscaled delta time, so the badge
 * animates whatever the game's time scale is. The sprite choice happens once, in Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaithReaction : MonoBehaviour {
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image faithSymbol;
    [SerializeField]
    private Image faithChangeImage;
    [SerializeField]
    private Sprite upTrendSprite;
    [SerializeField]
    private Sprite neutralTrendSprite;
    [SerializeField]
    private Sprite downTrendSprite;
    [SerializeField]
    private Sprite unaffectedSprite;
    [Header("Transform adjustments")]
    [SerializeField]
    private float widthOnlyUnaffected;

    private bool fadeInOver;
    /// <summary>
    /// The fade-in runs independently of lifeTimer, so the two phases can overlap.
    /// </summary>
    private Timer fadeInTimer = new Timer(1);
    private Timer lifeTimer;
    private bool lifeOver;

    private float upwardVelocity;
    private float fadeOutTime;

    public void Init(float lifeTime, float fadeOutTime, float upwardVelocity, CityFaith.CommandmentLikeState likeState, bool unaffected) {
        lifeTimer = new Timer(lifeTime);

        this.fadeOutTime = fadeOutTime;
        this.upwardVelocity = upwardVelocity;
        this.canvasGroup.alpha = 0;
        SetGraphics(likeState, unaffected);
    }

    private void SetGraphics(CityFaith.CommandmentLikeState likeState, bool unaffected) {
        // An unaffected badge hides the faith symbol, shows only the unaffected sprite and shrinks
        // to widthOnlyUnaffected while keeping its height. The cast requires this object to sit on
        // a RectTransform.
        this.faithSymbol.enabled = !unaffected;

        if (unaffected) {
            this.faithChangeImage.sprite = unaffectedSprite;
            RectTransform rt = (RectTransform)this.transform;
            rt.sizeDelta = new Vector2(widthOnlyUnaffected, rt.sizeDelta.y);
        } else {
            // A like state outside the three cases leaves the trend sprite unchanged.
            switch (likeState) {
                case CityFaith.CommandmentLikeState.Liked:
                    this.faithChangeImage.sprite = upTrendSprite;
                    break;
                case CityFaith.CommandmentLikeState.Disliked:
                    this.faithChangeImage.sprite = downTrendSprite;
                    break;
                case CityFaith.CommandmentLikeState.Neutral:
                    this.faithChangeImage.sprite = neutralTrendSprite;
                    break;
            }
        }
    }

    private void Update() {
        var dt = Time.unscaledDeltaTime;

        if (this.fadeInTimer.AddTime(dt)) {
            this.fadeInOver = true;
            this.canvasGroup.alpha = 1;
        }

        // Until fadeInTimer reports completion, alpha follows its percent done. Once it completes,
        // alpha is pinned to 1.
        if (!this.fadeInOver) {
            this.canvasGroup.alpha = this.fadeInTimer.GetPercentDone();
        }

        // lifeTimer runs twice. Its first completion starts the fade-out by reusing the timer with
        // fadeOutTime as the delay, and its second completion destroys the badge.
        if (this.lifeTimer.AddTime(dt)) {
            if (this.lifeOver) {
                Destroy(this.gameObject);
                return;
            } else {
                this.lifeOver = true;
                this.lifeTimer.delay = this.fadeOutTime;
                this.lifeTimer.Reset();
            }
        }

        if (this.lifeOver) {
            // This runs after the fade-in step, so if the lifetime ends before the fade-in does,
            // the fade-out alpha wins.
            this.canvasGroup.alpha = 1 - this.lifeTimer.GetPercentDone();
        }

        // The rise is frame-rate independent: with upwardVelocity 20 and a 0.016 s frame, the
        // badge moves 0.32 local units up.
        this.transform.localPosition += new Vector3(0, this.upwardVelocity * dt);
    }
}
