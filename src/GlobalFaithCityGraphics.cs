/*
 * Shows one city as a button in the faith view. SetCity fills the icon, the like graphic and the
 * tooltip from the city's average commandment liked state. A language change rebuilds the tooltip
 * from that state, and a click selects the city.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(FaithCommandment), typeof(Button))]
public class GlobalFaithCityGraphics : MonoBehaviour
{
    [SerializeField] private Image cityIcon;
    [SerializeField] private Tooltip tooltip;

    [Header("Localization Keys")]
    [SerializeField] private string likeStateKey;

    [SerializeField] private string consideredKey;

    private City targetCity;
    [SerializeField] private FaithCommandment likeGraphic;
    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(ButtonPress);
    }

    private void Start()
    {
        LanguageManager languageManager = LanguageManager.Instance;
        // Subscribed here and removed in OnDestroy, which unsubscribes only while a
        // LanguageManager instance exists.
        languageManager.OnChangeLanguage += OnChangeLanguage;
    }

    private void OnChangeLanguage(LanguageManager languageManager)
    {
        // Assumes SetCity has already run, because targetCity has no value until then.
        var cityLikeState = targetCity.cProps.faith.GetAverageCommandmentLikedState();
        UpdateTooltipText(cityLikeState);
    }

    private void OnDestroy()
    {
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    public void SetCity(City p_city)
    {
        targetCity = p_city;
        cityIcon.sprite = targetCity.citySymbolSprite;

        var cityLikeState = targetCity.cProps.faith.GetAverageCommandmentLikedState();
        likeGraphic.SetLikeImageByCommandmentLikeState(cityLikeState);
        UpdateTooltipText(cityLikeState);
    }

    private void UpdateTooltipText(CityFaith.CommandmentLikeState cityLikeState)
    {
        var sb = Smooth.Pools.StringBuilderPool.Instance.Borrow();
        sb.Length = 0;
        // The text is the considered string, a space, the lower-cased like-state string and a
        // period. The like-state key is likeStateKey followed by the state's name in upper case.
        tooltip.text = sb.Append(LocalizationUtility.GetTextValue(consideredKey)).Append(" ").Append(
            LocalizationUtility.GetTextValue(likeStateKey + cityLikeState.ToString().ToUpper()).ToLower()).Append ("."
        ).ToString();
        // Clearing the builder both before and after use means it carries no old text into or out
        // of the pool.
        sb.Length = 0;
        Smooth.Pools.StringBuilderPool.Instance.Release(sb);
    }

    public void ButtonPress()
    {
        if (targetCity)
        {
            targetCity.SelectCity();
        }
    }
}
