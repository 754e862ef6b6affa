/*
 * Shows a world-space billboard for a city's task: only the child object for that task is active,
 * and the city's symbol sprite is applied. Each LateUpdate it asks the feedback layer whether the
 * billboard is visible to the main camera and fades every renderer in or out when that changes.
 * While shown or fading, it faces the camera and sets sorting orders from distance. Fades run in
 * one coroutine held in fadeRoutine; a new fade stops the old one and starts from the first
 * renderer's current alpha.
 */
using System.Collections;
using UnityEngine;

public class SFBillboard : MonoBehaviour
{
    public enum Task
    {
        None = 0,
        War = 1,
        Trade = 2,
        Alliance = 3,
        Priest = 4,
    }

    [SerializeField] private FeedbackLayer feedbackLayer;
    [SerializeField] SpriteRenderer[] renderers;
    [SerializeField] SpriteRenderer citySymbolRenderer;
    [SerializeField] float fadeDuration;

    [Header("Task Objects")]
    [SerializeField] GameObject warGameObject;
    [SerializeField] GameObject tradeGameObject;
    [SerializeField] GameObject allianceGameObject;
    [SerializeField] GameObject priestGameObject;

    /// <summary>
    /// isShown is the target state, set as soon as a fade begins; isFading stays true until a fade
    /// coroutine completes.
    /// </summary>
    bool isShown;
    bool isFading;
    Coroutine fadeRoutine;

    private new Camera camera;

    void Awake()
    {
        // Cached once, so a main camera assigned later is not picked up.
        camera = Camera.main;
    }

    public void Set(Task task, City city)
    {
        // None still goes on to disable every task object.
        if (task == Task.None)
        {
            Debug.LogWarningFormat("No sprite set for task {0}", task);
        }

        EnableObjectsBy(task);
        citySymbolRenderer.sprite = city.citySymbolSprite;
    }

    private void EnableObjectsBy(Task task)
    {
        warGameObject.SetActive(task == Task.War);
        tradeGameObject.SetActive(task == Task.Trade);
        allianceGameObject.SetActive(task == Task.Alliance);
        priestGameObject.SetActive(task == Task.Priest);
    }

    void LateUpdate()
    {
        if (feedbackLayer.IsVisible(camera, transform))
        {
            if (!isShown)
            {
                FadeIn();
            }
        }
        else
        {
            if (isShown)
            {
                FadeOut();
            }
        }

        if (isShown || isFading)
        {
            var diff = camera.transform.position - transform.position;
            float len = diff.magnitude;
            // Farther billboards get more negative orders and draw behind. The factor 100 keeps
            // sub-unit distance differences, e.g. a distance of 2.5 gives -250.
            int val = Mathf.FloorToInt(len * 100f) * -1;
            // Each following renderer gets one higher order, so later entries in the array draw on
            // top within the same billboard.
            int cnt = 0;

            foreach (var renderer in renderers)
            {
                renderer.sortingOrder = (val + (cnt++));
            }
            // Copies the camera's rotation so the sprites stay parallel to the view plane.
            transform.rotation = camera.transform.rotation;
        }
    }

    void FadeIn(System.Action onFadeDone = null)
    {
        isShown = true;
        CrossFadeAlpha(1f, fadeDuration, true, null);
    }

    void FadeOut(System.Action onFadeDone = null)
    {
        isShown = false;
        CrossFadeAlpha(0f, fadeDuration, true, null);
    }

    void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale, System.Action onFadeDone)
    {
        // renderers needs at least one entry; the first one's alpha stands for all of them, since
        // SetAlpha gives every renderer the same value.
        var currentAlpha = renderers[0].color.a;

        // Stopping mid-fade lets the new fade start from wherever the old one halted, so a
        // reversal does not jump.
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
            isFading = false;
        }

        // If the alpha is already at the target, it is applied at once and no coroutine is
        // started.
        if (!Mathf.Approximately(currentAlpha, alpha))
        {
            fadeRoutine = StartCoroutine(FadeRunner(currentAlpha, alpha, duration, ignoreTimeScale, onFadeDone));
        }
        else
        {
            SetAlpha(alpha);
            if (onFadeDone != null)
            {
                onFadeDone();
            }
        }
    }

    void SetAlpha(float alpha)
    {
        // Each step also sets the tint to white, overwriting any other color on the renderers.
        var color = new Color(1f, 1f, 1f, alpha);
        foreach (var image in renderers)
        {
            image.color = color;
        }
    }

    IEnumerator FadeRunner(float fromAlpha, float toAlpha, float duration, bool ignoreTimeScale, System.Action onFadeDone)
    {
        isFading = true;
        float time = 0;

        while (time < duration)
        {
            // Yields first, so the first change shows one frame after the fade starts.
            yield return null;
            time += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            // e.g. a 0.5 second fade from 0 to 1, 0.1 seconds in, sets alpha 0.2.
            SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, time / duration));
        }

        // Sets the exact target even when duration is zero or less and the loop never runs.
        SetAlpha(toAlpha);

        if (onFadeDone != null)
        {
            onFadeDone();
        }

        isFading = false;
    }
}
