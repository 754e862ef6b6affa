/*
 * A UI button bound to one City. Clicking selects the city and teleports the scene's
 * CameraController to its position. Hovering highlights the city through the OneShotPopup
 * highlight source. An optional Tooltip is filled with the city's name. The city comes from the
 * inspector and is applied in Awake, or is set later through SetTargetCity.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TargetCityButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] City targetCity = null;
    private Button _button;

    public float maxDistance = 20;
    public Image citySymbol;
    [Space]
    public Tooltip tooltip;

    /// <summary>
    /// Looks up the required Button on first use and caches it.
    /// </summary>
    public Button Button
    {
        get
        {
            if (!_button)
                _button = GetComponent<Button>();
            return _button;
        }
    }

    void Awake()
    {
        if (targetCity != null)
            SetTargetCity(targetCity);
    }

    void OnEnable()
    {
        Button.onClick.AddListener(TargetCity);
    }

    void OnDisable()
    {
        Button.onClick.RemoveListener(TargetCity);
        // Clears the highlight here as well, since a button disabled while hovered would otherwise
        // leave its city highlighted.
        OnPointerExit(null);
    }

    public void TargetCity()
    {
        CameraController camcont = GameObject.FindObjectOfType<CameraController>();
        targetCity.SelectCity();
        camcont.TeleportTo(targetCity.transform.position);
    }

    public void SetTargetCity(City city)
    {
        targetCity = city;
        citySymbol.sprite = city.citySymbolSprite;

        if (tooltip != null)
        {
            tooltip.tooltip = tooltip.tooltip ?? GameObject.FindObjectOfType<TooltipGraphic>();
            // Writes the backing field rather than the text property, so a tooltip already on
            // screen keeps its old label.
            tooltip._text = targetCity.CityName;
        }
    }

    public City GetTargetCity()
    {
        return targetCity;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        targetCity.HighlightCity(City.HighlightedBy.OneShotPopup, true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        targetCity.HighlightCity(City.HighlightedBy.OneShotPopup, false);
    }
}
