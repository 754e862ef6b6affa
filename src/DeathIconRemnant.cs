/*
 * Shows a screen-space icon that follows a world object for a set number of age ticks. Start
 * copies the image prefab into the map's death follower folder, connects its tooltip and fades it
 * in. LateUpdate then moves and scales the copy every frame. AgeUpdate counts duration down, then
 * fades the icon out and destroys both the copy and this object. startUpdating keeps both update
 * paths idle until Start has run, and TooltipString must be set before Start because its value is
 * copied into the tooltip only there.
 */
using System.Collections;
using UnityEngine;

public class DeathIconRemnant : GameTimeSystem, IAgeUpdate {
    [SerializeField]
    private float fadeTime;
    [SerializeField]
    private UnityEngine.UI.Image image;
    [SerializeField]
    private Vector3 offset;
    [SerializeField]
    private Vector2 minMaxScale;
    [SerializeField]
    private float minScaleAtDistance = 50f;

    private Transform parentFolder;
    private Camera gameCamera;
    private Vector3 localOffset;
    private int duration;
    private bool dying;
    private bool startUpdating;
    private Tooltip tt;
    private string tooltipString;

    public string TooltipString {
        set => tooltipString = value;
    }

    private void Start() {
        // The offset is converted to world space from this object's axes once, so later rotations
        // of the object do not change it.
        localOffset = transform.right * offset.x + transform.up * offset.y + transform.forward * offset.z;

        parentFolder = Map.current.deathFollowerFolder;
        gameCamera = Camera.main;

        // The serialized prefab reference is replaced by the copy, so from here on image means the
        // instance under the folder.
        image = Instantiate(image, parentFolder);
        image.rectTransform.position = gameCamera.WorldToScreenPoint(transform.position + localOffset);
        tt = image.GetComponent<Tooltip>();
        //need to get tooltip
        tt.tooltip = GameObject.Find("Tooltip").GetComponent<TooltipGraphic>();
        tt.text = tooltipString;
        StartCoroutine(FadeSprite(true));

        startUpdating = true;
    }

    public void SetDuration(int duration) {
        this.duration = duration;
    }

    private void LateUpdate() {
        if (!startUpdating) {
            return;
        }

        if (image) {
            var diff = transform.position - gameCamera.transform.position;
            var magnitude = diff.magnitude;
            // The scale runs from minMaxScale.y up close to minMaxScale.x at minScaleAtDistance
            // and beyond. With distance 25 and minScaleAtDistance 50, percent is 0.5 and the scale
            // sits halfway between the two.
            var percent = Mathf.Clamp01(magnitude / this.minScaleAtDistance);
            var scale = Mathf.Lerp(this.minMaxScale.y, this.minMaxScale.x, percent);

            // The icon is hidden when the object is 90 degrees or more from the camera's forward
            // direction, which means it is behind the camera.
            image.enabled = Vector3.Angle(gameCamera.transform.forward, diff) < 90;

            if (image.enabled) {
                image.rectTransform.position = gameCamera.WorldToScreenPoint(transform.position + localOffset);
                image.rectTransform.localScale = new Vector3(1, 1, 1) * scale;
            }
        }
    }

    public void AgeUpdate() {
        if (!startUpdating) {
            return;
        }

        if (!dying) {
            duration -=1  ;
            if (duration <= 0) {
                dying = true;
                StartCoroutine(FadeSprite(false));
                // Both objects outlive the fade by a tenth of a second so the fade-out coroutine
                // can finish. The image copy lives under another parent, so it needs its own
                // Destroy.
                Destroy(gameObject, fadeTime + .1f);
                Destroy(image.gameObject, fadeTime + .1f);
            }
        }
    }

    private IEnumerator FadeSprite(bool fadeIn) {
        float time = 0;
        Color color = image.color;
        float fromAlpha = fadeIn ? 0 : 1;
        float toAlpha = fadeIn ? 1: 0;

        while (time < 1) {
            color.a = Mathf.Lerp(fromAlpha, toAlpha, time);
            image.color = color;

            // Progress is normalised to 0..1. With fadeTime 0.5, each frame adds deltaTime times
            // 2, which takes about 30 frames at 60 fps.
            time += Time.deltaTime / fadeTime;
            yield return null;
        }

        // The last lerp inside the loop stops short of the target, so the exact end alpha is set
        // here.
        color.a = toAlpha;
        image.color = color;
    }
}
