using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for the selected city: its name, which the player can change as a follower's, its
/// followers (each a button that selects it) and the city's needs. FeedbackControls shows it when a
/// city is selected and hides it when the city selection clears; the tutorial reads which city it
/// shows.
/// </summary>
public class CityPopup : MonoBehaviour
{
    [SerializeField]
    private FilteredInputField nameField;

    [SerializeField]
    private Transform followerListParent;

    [SerializeField]
    private Button followerButtonPrefab;

    /// <summary>
    /// One text for each need, in the order of Need.
    /// </summary>
    [SerializeField]
    private Text[] needTexts;

    private City shownCity;

    /// <summary>
    /// The shown city's GameObject, or null while hidden.
    /// </summary>
    public GameObject city { get; private set; }

    private void Start()
    {
        nameField.OnTextSubmitted += SetCityName;
    }

    private void OnDestroy()
    {
        nameField.OnTextSubmitted -= SetCityName;
    }

    private void Update()
    {
        // The city's needs are its followers' average, which moves as time passes.
        UpdateNeeds();
    }

    public void SetAndShowCity(City city)
    {
        this.city = city.gameObject;
        shownCity = city;
        gameObject.SetActive(true);
        nameField.DefaultText = Maybe.Just(city.GetDefaultCityName().ToUpper());
        nameField.Text = city.CityName.ToUpper();

        foreach (Transform button in followerListParent)
        {
            Destroy(button.gameObject);
        }
        for (int i = 0; i < city.followers.Count; i++)
        {
            Follower follower = city.followers[i];
            Button button = Instantiate(followerButtonPrefab, followerListParent);
            button.name = "Follower" + (i + 1);
            button.GetComponentInChildren<Text>().text = follower.CurrentName;
            button.onClick.AddListener(follower.Select);
        }
        UpdateNeeds();

        city.HighlightCity(City.HighlightedBy.Selection);
        TutorialFlags.Set(TutorialFlags.Flag.CityIsSelected);
        TutorialFlags.Set(TutorialFlags.Flag.CityFollowersShown);
        TutorialFlags.Set(TutorialFlags.Flag.CityNeedsShown);
    }

    public void Hide()
    {
        city = null;
        gameObject.SetActive(false);
        TutorialFlags.Clear(TutorialFlags.Flag.CityIsSelected);
        TutorialFlags.Clear(TutorialFlags.Flag.CityFollowersShown);
        TutorialFlags.Clear(TutorialFlags.Flag.CityNeedsShown);
    }

    private void UpdateNeeds()
    {
        Needs needs = shownCity.Needs;
        for (int i = 0; i < needTexts.Length; i++)
        {
            Need need = (Need)i;
            needTexts[i].text = LocalizationUtility.GetTextValue("POPUP_CITYNEEDS_TEXT_" + need.ToString().ToUpper())
                + " " + Mathf.RoundToInt(needs.Get(need).Value * 100) + "%";
        }
    }

    /// <summary>
    /// An empty name is refused by the field; only spaces give the city back its first name.
    /// </summary>
    private void SetCityName(string name, bool isDefaultName)
    {
        shownCity.CityName = name;
    }
}
