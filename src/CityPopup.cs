using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for the selected city. FeedbackControls shows it when a city is selected and hides it when
/// the city selection clears; the tutorial reads which city it shows.
/// </summary>
public class CityPopup : MonoBehaviour
{
    [SerializeField]
    private Text cityNameText;

    /// <summary>
    /// The shown city's GameObject, or null while hidden.
    /// </summary>
    public GameObject city { get; private set; }

    public void SetAndShowCity(City city)
    {
        this.city = city.gameObject;
        cityNameText.text = city.CityName;
        city.HighlightCity(City.HighlightedBy.Selection);
        gameObject.SetActive(true);
        TutorialFlags.Set(TutorialFlags.Flag.CityIsSelected);
    }

    public void Hide()
    {
        city = null;
        gameObject.SetActive(false);
        TutorialFlags.Clear(TutorialFlags.Flag.CityIsSelected);
    }
}
