/*
 * Popup page for a selected monument. OpenPage resolves the monument from the popup's current
 * object, fills the header, the builder-city text and the symbol, and sets up the build meters.
 * UpdatePage runs each frame from the popup and refreshes the festival timer, the bonus texts and
 * the build meters; it closes the popup if the monument's city has been razed. Festival-state
 * panels are chosen by comparing the city's faith with the love and hate thresholds. The
 * MonumentSelected tutorial flag is set in OpenPage and cleared when the page object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectMonumentPage : SelectPage {

    private CityMonument monument;
    [SerializeField] private Sprite headerSprite;

    [Header("Header")]
    [SerializeField] private Text cityBuilderText;
    [SerializeField] private Image citySymbolImage;
    [SerializeField] private Text tierText;

    [Header("Timing")]
    [SerializeField] private Image _timingMeter;
    [SerializeField] private GameObject _timerParent;

    [Header("FestivalStates")]
    [SerializeField] private GameObject _festivalCelebratedParent;
    [SerializeField] private GameObject _festivalTickingUpParent;
    [SerializeField] private GameObject _unfaithfulParent;
    [SerializeField] private GameObject _undecidedParent;

    [Header("Current Bonus")]
    [SerializeField] private Text currentBonusText;
    [SerializeField] private Color bonusActiveColor;

    [Header("Next Bonus")]
    [SerializeField] private GameObject nextBonusParent;
    [SerializeField] private Text nextBonusText;

    [SerializeField] private BuildProjectMeters buildProjectMeters;

    /// <summary>
    /// Cached in OpenPage; UpdateTimer reads its thresholds, so UpdatePage depends on OpenPage
    /// having run.
    /// </summary>
    private CityFaithValues faithValues;

    public override SelectPopup.Mode GetMode { get { return SelectPopup.Mode.Monument; } }

    public override void OpenPage() {
        // The cast expects the current object to be a MonumentObject; any other type yields null
        // and fails on the next access.
        monument = (popup.CurrentObject as MonumentObject).CityMonument;

        DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.LatestSelectedMonument, monument.gameObject);

        popup.SetHeader(headerSprite, KeyString.FromParams(
                                KeyString.Key("POPUP_SELECTABLE_MONUMENT_TITLE")));

        // Joins the localized label and the city name and appends a period.
        cityBuilderText.text = string.Format("{0}{1}.", LocalizationUtility.GetTextValue("POPUP_SELECTABLE_MONUMENT_BUILDERCITY"), monument.city.CityName);
        citySymbolImage.sprite = monument.city.citySymbolSprite;

        if (monument.MonumentObject.IsFullyBuilt) {
            buildProjectMeters.Clear();
        }
        else {
            buildProjectMeters.UpdateToBuildingProject(monument.buildingProject);
        }

        TutorialFlags.Set(TutorialFlags.Flag.MonumentSelected);

        faithValues = Values.cityFaith;

        SFXPlayer.Instance.PlaySelectObjectOneShot(GlobalSFXStore.StoreUI.selectMonument);
    }

    void OnDisable() {
        // ClosePage is empty, so the flag is cleared here: when SelectPopup.Open deactivates a
        // non-matching page, or when Close deactivates the popup and its pages with it.
        OnClosePage();
    }

    private void OnClosePage() {
        TutorialFlags.Clear(TutorialFlags.Flag.MonumentSelected);
    }

    public override void UpdatePage() {
        // Checked before any drawing, so a razed city's monument is never refreshed.
        if (monument.city.isRazed) {
            popup.Close();
            return;
        }

        bool fullyBuilt = monument.MonumentObject.IsFullyBuilt;

        UpdateTimer();
        TextUpdate(fullyBuilt);
        UpdateBuildProjectMeters(fullyBuilt);

    }

    private void TextUpdate(bool fullyBuilt) {
        // The next-bonus section shows only while the monument is not fully built.
        bool showNextBonusText = !fullyBuilt;
        nextBonusParent.SetActive(showNextBonusText);

        MonumentType monumentType = monument.Type;

        int currentTier = monument.Tier.ToInt();
        // The current bonus uses the current tier and the next bonus uses tier + 1; for example,
        // tier 2 previews tier 3's bonus.
        currentBonusText.text = CityMonument.GetBonusString(monumentType, currentTier);

        if (monument.MonumentObject.IsFullyBuilt) {
            tierText.text = LocalizationUtility.GetTextValue(string.Format("MONUMENT_TITLE_{0}", monumentType.ToString().ToUpper())) 
                + LocalizationUtility.GetTextValue("POPUP_CITYMONUMENT_MONUMENT_FULLYBUILT_TITLE");
        }
        else {
            // Produces the localized monument title, the localized tier label and the number,
            // separated by spaces.
            tierText.text = string.Format("{0} {1} {2}",
                LocalizationUtility.GetTextValue(string.Format("MONUMENT_TITLE_{0}", monumentType.ToString().ToUpper())),
                LocalizationUtility.GetTextValue("POPUP_CITYMONUMENT_MONUMENT_TIER"),
                currentTier);
            nextBonusText.text = CityMonument.GetBonusString(monumentType, currentTier + 1);
        }
    }

    private void UpdateTimer() {

        bool festivalActive = monument.Festival.Value;
        currentBonusText.color = festivalActive ? bonusActiveColor : Color.white;

        // During a festival the meter shows the fraction of the festival left; otherwise it shows
        // the time until the next festival, clamped to 0..1.
        _timingMeter.fillAmount = festivalActive ? monument.GetFestivalFractionLeft() : Mathf.Clamp01(monument.GetFractionTimeUntilNextFestival);

        //City faith relation text
        float cityFaith = monument.city.CurrentFaith;
        // The comparisons are strict, so faith exactly at a threshold with no festival shows none
        // of the unfaithful, undecided or ticking-up panels, and the timer stays hidden at exactly
        // the love threshold.
        _unfaithfulParent.SetActive(cityFaith < faithValues.hateFaithUnitThreshold && !festivalActive);
        _undecidedParent.SetActive(cityFaith > faithValues.hateFaithUnitThreshold && cityFaith < faithValues.loveFaithUnitThreshold && !festivalActive);
        _festivalTickingUpParent.SetActive(cityFaith > faithValues.loveFaithUnitThreshold && !festivalActive);
        _festivalCelebratedParent.SetActive(festivalActive);
        // The timer shows when the city is above the love threshold or a festival is running.
        _timerParent.SetActive(cityFaith > faithValues.loveFaithUnitThreshold || festivalActive);
    }

    private void UpdateBuildProjectMeters(bool fullyBuilt) {
        if (!fullyBuilt) {
            buildProjectMeters.UpdateToBuildingProject(monument.buildingProject);
        }
        else {
            buildProjectMeters.Clear();
        }
    }

    public void SelectCity() {
        // Selection is handed to the monument's city.
        monument.city.SelectCity();
    }

    public override void ClosePage() {
    }
}
