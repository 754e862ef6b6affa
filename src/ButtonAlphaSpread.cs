using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Takes the alpha that is defined in the Normal/Highlight/Disabled color states of a button and spreads it out onto the main elements of the button
/// so that the button can "visibly disable" and "visibly enable" when interactivity is changed or it is under the mouse
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonAlphaSpread : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private MaskableGraphic[] targetGraphics;
    [SerializeField] private Text[] targetTexts;

    [Header("Custom Alphas")]
    [SerializeField] private bool useCustomAlphas;
    /// <summary>
    /// Alpha values from 0 to 1, used instead of the button's color-state alphas when
    /// useCustomAlphas is set.
    /// </summary>
    [SerializeField] private float normal;
    [SerializeField] private float highlighted;
    [SerializeField] private float disabled;

    private bool hovering;
    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    private void Start()
    {
        SetAlphas(useCustomAlphas ? normal : button.colors.normalColor.a);
    }

    /// <summary>
    /// Applied every frame rather than on change, so alpha follows interactable changes from any
    /// source and overrides alpha set elsewhere on these graphics.
    /// </summary>
    private void LateUpdate()
    {
        if (useCustomAlphas)
        {
            if (!button.interactable)
            { SetAlphas(disabled); }
            else
            {
                SetAlphas(hovering ? highlighted : normal);
            }
        }
        else
        {
            if (!button.interactable)
            { SetAlphas(button.colors.disabledColor.a); }
            else
            { SetAlphas(hovering ? button.colors.highlightedColor.a : button.colors.normalColor.a); }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovering = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovering = false;
    }

    /// <summary>
    /// Only alpha changes; each graphic keeps its own RGB.
    /// </summary>
    private void SetAlphas(float alpha)
    {
        foreach (MaskableGraphic graphic in targetGraphics)
        {
            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha);
        }

        foreach (var text in targetTexts)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
        }
    }
}
