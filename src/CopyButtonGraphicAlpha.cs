/*
 * Matches the alpha of this object's MaskableGraphic and Text to the target Selectable's normal or
 * disabled color alpha, keeping their RGB. Awake applies it once, then Update reapplies only when
 * target.interactable differs from the cached state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
public class CopyButtonGraphicAlpha : MonoBehaviour
{
    [FormerlySerializedAs("targetButton")]
    public Selectable target;

    private MaskableGraphic maskable;
    private Text text;

    /// <summary>
    /// Cached interactable state; starts true and is replaced in Awake when a target exists.
    /// </summary>
    private bool buttonInteractable = true;

    void Awake()
    {
        maskable = GetComponent<MaskableGraphic>();
        text = GetComponent<Text>();

        if (target)
        {
            buttonInteractable = target.interactable;
            SetAlphaToButton();
        }
    }

    private bool AlphaChangedCheck()
    {
        // Refreshes the cache as a side effect, so each flip is reported once.
        bool shouldAlphaChange = buttonInteractable != target.interactable;

        if (shouldAlphaChange)
        {
            buttonInteractable = target.interactable;
        }

        return shouldAlphaChange;
    }

    void Update()
    {
        if (target && AlphaChangedCheck())
        {
            SetAlphaToButton();
        }
    }

    private void SetAlphaToButton()
    {
        float alpha = target.interactable ? target.colors.normalColor.a : target.colors.disabledColor.a;

        if (maskable)
        {
            maskable.color = new Color(maskable.color.r, maskable.color.g, maskable.color.b, alpha);
        }

        if (text)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
        }
    }
}
