/*
 * Draws a hover overlay on top of a tech node. OnTechEntered shows the overlay at the node, copies
 * the node's icon and texts, and starts an opening animation: a horizontal banner for minor
 * insights, or a vertical description box for words and major insights. OnTechExited starts the
 * matching closing animation, which deactivates the overlay when it finishes. Both entry points
 * stop all running coroutines first, so only one animation is active. Time is unscaled, so the
 * animations also run while the game is paused.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using SmartLocalization;

public class TechUIOverlay : MonoBehaviour
{
    public Image banner;
    public Image background;
    public Image icon;
    public Text bannerText;
    [Header("Description Box")]
    public Image description;
    public Text descriptionText;

    TechUI currentTechUI;

    public void OnTechEntered(TechUI techUI)
    {
        // Without this, a close animation still running from the previous hover would deactivate
        // the overlay while it opens.
        StopAllCoroutines();

        gameObject.SetActive(true);

        currentTechUI = techUI;

        RectTransform techUIRect = techUI.transform as RectTransform;
        RectTransform selfRect = transform as RectTransform;
        selfRect.position = techUIRect.position;

        // A node of type None sets no content, but the overlay is still shown at its position.
        switch (techUI.Type)
        {
            case TechUI.TechType.Word:
                SetMajorInsightOverlay();
                break;
            case TechUI.TechType.InsightMinor:
                SetExpandableBannerOverlay();
                break;
            case TechUI.TechType.InsightMajor:
                SetMajorInsightOverlay();
                break;
        }
    }

    public void OnTechExited()
    {
        StopAllCoroutines();
        // The close animation is chosen by the type of the node being left. currentTechUI must
        // have been set by an earlier OnTechEntered.
        if(currentTechUI.Type == TechUI.TechType.InsightMinor)
        {
            StartCoroutine(CloseBanner());
        }else
        {
            StartCoroutine(CloseDescriptionBox());
        }
        // Clearing the node stops LateUpdate from following it while the overlay closes.
        currentTechUI = null;
    }

    /// <summary>
    /// The same cap limits the banner's x scale and the description's y scale, and the banner's y
    /// scale is also held at this value.
    /// </summary>
    const float sizeYCap = 0.5f;
    /// <summary>
    /// Each speed is the time to grow by one unit of scale. Reaching the 0.5 cap therefore takes
    /// 0.035 s for the description and 0.04 s for the banner.
    /// </summary>
    const float openDescriptionSpeed = 0.07f;
    const float openBannerSpeed = 0.08f;

    public void SetExpandableBannerOverlay()
    {
        banner.rectTransform.localScale = new Vector3(0, 1, 1); //start by scaling it in the X by 0.
        // The header text is used as a format string whose {0} becomes BonusModifier times 100.
        // For example, a modifier of 0.25 inserts 25.
        bannerText.text = string.Format(currentTechUI.headerText, currentTechUI.Tech.BonusModifier * 100);
        icon.sprite = currentTechUI.iconImage.sprite;
        StartCoroutine(OpenBanner());
    }

    public void SetMajorInsightOverlay()
    {
        icon.sprite = currentTechUI.iconImage.sprite;
        bannerText.text = currentTechUI.headerText;
        descriptionText.text = string.IsNullOrEmpty(currentTechUI.descriptionText) ? "No Description Found" : currentTechUI.descriptionText;

        // The banner copies the node's banner size and position, and the background is placed on
        // the node's unlock button.
        banner.rectTransform.sizeDelta = currentTechUI.banner.rectTransform.sizeDelta;
        banner.rectTransform.position = currentTechUI.banner.rectTransform.position;

        background.rectTransform.position = currentTechUI.unlockButton.transform.position;

        // The y scale is reset to 0 so the box grows from closed on every hover, while its x scale
        // is kept.
        description.rectTransform.localScale = new Vector3(description.rectTransform.localScale.x,0,1);
        
        StartCoroutine(OpenDescriptionBox());
    }

    public IEnumerator OpenBanner()
    {
        while (banner.rectTransform.localScale.x < sizeYCap)
        {
            float targetScale = banner.rectTransform.localScale.x;
            targetScale += Time.unscaledDeltaTime / openBannerSpeed;
            // The clamp stops the last frame from overshooting the cap, which also ends the loop.
            targetScale = Mathf.Min(sizeYCap, targetScale);
            banner.rectTransform.localScale = new Vector3(targetScale, sizeYCap, 1);
            yield return null;
        }
    }

    public IEnumerator CloseBanner()
    {
        while (banner.rectTransform.localScale.x > 0)
        {
            float targetScale = banner.rectTransform.localScale.x;
            targetScale -= Time.unscaledDeltaTime / openBannerSpeed;
            targetScale = Mathf.Max(0, targetScale) ;
            banner.rectTransform.localScale = new Vector3(targetScale, sizeYCap, 1);
            yield return null;
        }
        // Hidden only after shrinking to 0. A new OnTechEntered stops this coroutine before that
        // point.
        gameObject.SetActive(false);
    }

    public IEnumerator OpenDescriptionBox()
    {
        while (description.rectTransform.localScale.y < sizeYCap)
        {
            float targetScale = description.rectTransform.localScale.y;
            targetScale += Time.unscaledDeltaTime / openDescriptionSpeed;
            targetScale = Mathf.Min(sizeYCap, targetScale);
            description.rectTransform.localScale = new Vector3(description.rectTransform.localScale.x, targetScale, 1);
            yield return null;
        }
    }

    public IEnumerator CloseDescriptionBox()
    {
        while (description.rectTransform.localScale.y > 0)
        {
            float targetScale = description.rectTransform.localScale.y;
            targetScale -= Time.unscaledDeltaTime / openDescriptionSpeed;
            targetScale = Mathf.Max(0, targetScale);
            description.rectTransform.localScale = new Vector3(description.rectTransform.localScale.x, targetScale, 1);
            yield return null;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs after the frame's updates, so the overlay tracks the node even when the node moved
    /// during that frame.
    /// </summary>
    private void LateUpdate()
    {
        if (currentTechUI != null)
            transform.position = currentTechUI.transform.position;
    }
}
