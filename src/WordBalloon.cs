/*
 * Drives a world-space balloon that shows a word's sprite with a "!" or "?" mark, fading it in and
 * out by hand. ShowWord only marks the balloon as wanted; LateUpdate shows it once the feedback
 * layer reports it visible, and Update runs the fade on unscaled time and the display timeout on
 * game time. While visible or fading, the balloon sits next to the commandment balloon, faces the
 * camera and sorts itself by distance. It fades out when the timeout ends, when HideWord is called
 * or when it goes off screen. Init must run before use, because it caches the camera and text
 * renderer and sets the timer lengths.
 */
using System.Collections.Generic;
using UnityEngine;

public class WordBalloon : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private CommandmentBalloon cmdBalloon;
    [SerializeField]
    private SpriteRenderer wordRenderer;
    [SerializeField]
    private TextMesh textMesh;

    [Header("Options")]
    [SerializeField]
    private FeedbackLayer feedbackLayer;
    [SerializeField]
    private List<SpriteRenderer> renderers = new List<SpriteRenderer>();
    [SerializeField]
    private float fadeDuration = 1f;
    [SerializeField]
    private float displayTime = 5f;
    [SerializeField]
    private Vector3 cmdBalloonOffset;

    new private Camera camera;

    private Vector3 localpos;

    /// <summary>
    /// isShown means a fade-in has started and no fade-out has followed; isShowing and isHiding
    /// mark which fade is running.
    /// </summary>
    private bool isHiding;
    private bool isShowing;
    private bool isShown;
    /// <summary>
    /// Set while the word is wanted; cleared when the display timer ends or HideWord is called.
    /// </summary>
    private bool shouldBeShown;
    private bool deactivateGoOnHide;

    private float fromAlpha;
    private float toAlpha;
    private MeshRenderer textMeshRenderer;

    private Timer fadeTimer = new Timer();
    private Timer displayTimer = new Timer();

    private bool FadeIsActive { get { return isHiding || isShowing; } }

    public void Init()
    {
        camera = Camera.main;

        gameObject.SetActive(false);

        localpos = transform.localPosition;
        fadeTimer.delay = fadeDuration;
        displayTimer.delay = displayTime;

        // Adds the word sprite to the list so fading and sorting reach it; the check keeps it from
        // being listed twice.
        if (!renderers.Contains(wordRenderer))
        {
            renderers.Add(wordRenderer);
        }

        textMeshRenderer = textMesh.GetComponent<MeshRenderer>();
        // The text is given the sprite's sorting layer so the orders set in UpdateVisibility
        // compare within one layer.
        textMeshRenderer.sortingLayerID = wordRenderer.sortingLayerID;
        textMeshRenderer.sortingLayerName = wordRenderer.sortingLayerName;

        SetAlpha(0f);

	}

    public void ShowWord(Word word, bool complete = false)
    {
        this.gameObject.SetActive(true);
        wordRenderer.sprite = CommandmentManager.instance.GetWordSprite(word);
        // No fade begins here; UpdateVisibility starts it once the balloon is on screen.
        shouldBeShown = true;
        deactivateGoOnHide = false;

        textMesh.text = complete ? "!" : "?";
    }

	private void Show ()
	{
        isShown = true;
        isShowing = true;
        isHiding = false;
        fadeTimer.Reset();

        // Starting from the current alpha lets a fade reverse midway without a jump.
        fromAlpha = wordRenderer.color.a;
        toAlpha = 1f;
	}

    public void HideWord()
    {
        // If nothing is shown or fading, the object is switched off at once; otherwise it fades
        // out first and is switched off afterwards.
        if (!isShown && !FadeIsActive)
        {
            this.gameObject.SetActive(false);
            return;
        }
        shouldBeShown = false;
        deactivateGoOnHide = true;
        Hide();
    }

    private void Hide()
    {
        TutorialFlags.Clear(TutorialFlags.Flag.WordDiscoveryProgressed);
        isShown = false;
        isShowing = false;
        isHiding = true;
        fadeTimer.Reset();

        fromAlpha = wordRenderer.color.a;
        toAlpha = 0f;
    }

    private void SetAlpha(float alpha)
    {
        var color = new Color(1f, 1f, 1f, alpha);
        foreach (SpriteRenderer r in renderers)
        {
            r.color = color;
        }

        Color c = textMesh.color;
        Color t = new Color(c.r, c.g, c.b, alpha);
        textMesh.color = t;
    }

    private void Update()
    {
        if (FadeIsActive)
        {
            // Fades use unscaled time, so they finish even while game time is stopped; the display
            // timer below uses game time.
            if (fadeTimer.AddTime(Time.unscaledDeltaTime))
            {
                if (isHiding)
                {
                    isHiding = false;
                    SetAlpha(0f);
                    if (deactivateGoOnHide)
                    {
                        gameObject.SetActive(false);
                    }
                    TutorialFlags.Clear(TutorialFlags.Flag.WordDiscoveryProgressed);
                }
                else
                {
                    SetAlpha(1f);
                    isShowing = false;
                    // The display time counts only from the end of the fade-in.
                    displayTimer.Reset();
                    TutorialFlags.Set(TutorialFlags.Flag.WordDiscoveryProgressed);
                }
            }
            else
            {
                SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, fadeTimer.GetPercentDone()));
            }
        }

        if (shouldBeShown)
        {
            // When the timeout ends, the word is no longer wanted, so it will not show again;
            // deactivateGoOnHide stays false from ShowWord, so the object stays active after this
            // fade-out.
            if (displayTimer.AddTime(GameTime.deltaTime))
            {
                shouldBeShown = false;
                if (isShown)
                {
                    Hide();
                }
            }
        }
	}

    private void LateUpdate()
    {
        UpdateVisibility();
    }

    private void UpdateVisibility()
    {
        var visible = feedbackLayer.IsVisible(camera, transform);

        if (visible)
        {
            if (shouldBeShown && !isShown)
            {
                Show();
            }
        }

        // Sorting and placement continue during a fade, so a fading balloon keeps following the
        // camera.
        if (visible || FadeIsActive)
        {
            Vector3 delta = camera.transform.position - transform.position;
            float dist = delta.magnitude;
            // Nearer balloons draw on top: sorting order is minus the distance times 100,
            // e.g. a distance of 3 gives -300.
            int sortingOrder = Mathf.FloorToInt(dist * 100f) * -1;
            for (int i = 0; i < renderers.Count; ++i)
            {
                SpriteRenderer sr = renderers[i];
                // Renderers stack in list order, and the text takes the next order, above all of
                // them.
                sr.sortingOrder = sortingOrder + i;
            }
            textMeshRenderer.sortingOrder = sortingOrder + renderers.Count;

            if (cmdBalloon.gameObject.activeSelf)
            {
                var txt = cmdBalloon.GetTextTransform();
                // The offset is applied along the text transform's own axes.
                transform.position = txt.position + (txt.right * cmdBalloonOffset.x) + (txt.up * cmdBalloonOffset.y) + (txt.forward * cmdBalloonOffset.z);
            }
            else
            {
                transform.localPosition = localpos;
            }
            transform.rotation = camera.transform.rotation;
        }
        else if (isShown)
        {
            Hide();
        }
    }

}
