/*
 * Shows an expertise building in the selection popup: localized type name and description, type
 * icon, tier, its current building project, and the city's expertise progress with a star marking
 * the level. OpenPage stores the building, then fills text, icon and live values; UpdatePage
 * refreshes the live values and closes the popup once the building's city is razed. The page
 * listens for language changes from Start until OnDestroy and rewrites only the text parts when
 * the language switches.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class SelectExpertisePage : SelectPage
{
    public override SelectPopup.Mode GetMode
    {
        get
        {
            return SelectPopup.Mode.ExpertiseBuilding;
        }
    }

    private void Start()
    {
        LanguageManager.Instance.OnChangeLanguage += this.OnLanguageChanged;
    }

    private void OnDestroy()
    {
        // HasInstance is checked so teardown does not touch LanguageManager.Instance when no
        // manager exists.
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= this.OnLanguageChanged;
        }
    }

    public override void OpenPage()
    {
        this.building = (this.popup.CurrentObject as ExpertiseBuilding);
        this.UpdateText();
        this.expertiseImage.sprite = this.IconSpriteFromType(this.building.expertiseType);
        this.UpdatePage();
        SFXPlayer.Instance.PlaySelectObjectOneShot(SFXStoreUI.GetSelectedExpertiseBuilding(this.building.expertiseType), 1f, false);
    }

    public override void UpdatePage()
    {
        if (this.building.City.isRazed)
        {
            this.popup.Close();
            return;
        }
        // The tier label is built by concatenation, e.g. tier 2 shows TIER 2.
        this.tierHeaderText.text = "TIER " + this.building.CurrentTier;
        BuildingProject buildingProject = this.building.BuildingProject;
        if (buildingProject != null)
        {
            this.projectMeters.UpdateToBuildingProject(buildingProject);
            // Marks the layout group for a rebuild so it picks up the meters' new sizes.
            LayoutRebuilder.MarkLayoutForRebuild(this.progressLayoutGroup.transform as RectTransform);
        }
        else
        {
            // Without a project the meters are cleared rather than left showing the last one.
            this.projectMeters.Clear();
        }
        CityExpertise expertise = this.building.City.cProps.expertise;
        float expertiseLevelRatio = expertise.GetExpertiseLevelRatio(this.building.expertiseType);
        this.expertiseProgressMeter.fillAmount = expertiseLevelRatio;
        // Only the star at index level minus one is active: level 3 lights stars[2], and level 0
        // lights none.
        for (int i = 0; i < this.stars.Length; i++)
        {
            this.stars[i].SetActive(i == expertise.GetLevel(this.building.expertiseType) - 1);
        }
    }

    private void UpdateText()
    {
        this.popup.SetHeader(this.headerSprite, KeyString.FromParams(new KeyString[] { KeyString.Key("POPUP_TEXT_EXPERTISE_TITLE") }));
        // Keys are built from the type word, e.g. Warfare gives POPUP_TEXT_EXPERTISE_WARFARE and
        // POPUP_TEXT_EXPERTISE_WARFARE_DESCRIPTION; a type without a word yields the bare prefix.
        string typeKey = "POPUP_TEXT_EXPERTISE_" + SelectExpertisePage.ExpertiseTypeToText(this.building.expertiseType);
        string descriptionKey = typeKey + "_DESCRIPTION";
        this.expertiseTypeText.text = LocalizationUtility.GetTextValue(typeKey);
        this.infoText.text = LocalizationUtility.GetTextValue(descriptionKey);
    }

    private void OnLanguageChanged(LanguageManager manager)
    {
        this.UpdateText();
    }

    /// <summary>
    /// Maps a type to a fixed slot of expertiseSprites, so the inspector array must list sprites in
    /// the order Diplomacy, Granary, Trading, Warfare, Mining, Construction; other types return
    /// null.
    /// </summary>
    private Sprite IconSpriteFromType(ExpertiseType expertiseType)
    {
        Sprite sprite = null;
        switch (expertiseType)
        {
            case ExpertiseType.Diplomacy:
                sprite = this.expertiseSprites[0];
                break;
            case ExpertiseType.Granary:
                sprite = this.expertiseSprites[1];
                break;
            case ExpertiseType.Trading:
                sprite = this.expertiseSprites[2];
                break;
            case ExpertiseType.Warfare:
                sprite = this.expertiseSprites[3];
                break;
            case ExpertiseType.Mining:
                sprite = this.expertiseSprites[4];
                break;
            case ExpertiseType.Construction:
                sprite = this.expertiseSprites[5];
                break;
        }
        return sprite;
    }

    /// <summary>
    /// Turns a type into the upper-case word used in localization keys; types not listed return an
    /// empty string.
    /// </summary>
    public static string ExpertiseTypeToText(ExpertiseType expertiseType)
    {
        string result = string.Empty;
        switch (expertiseType)
        {
            case ExpertiseType.Diplomacy:
                result = "DIPLOMACY";
                break;
            case ExpertiseType.Granary:
                result = "GRANARY";
                break;
            case ExpertiseType.Trading:
                result = "TRADING";
                break;
            case ExpertiseType.Warfare:
                result = "WARFARE";
                break;
            case ExpertiseType.Mining:
                result = "MINING";
                break;
            case ExpertiseType.Construction:
                result = "CONSTRUCTION";
                break;
        }
        return result;
    }

    public override void ClosePage()
    {
    }

    [SerializeField]
    private Sprite headerSprite;

    [SerializeField]
    private Sprite[] expertiseSprites;

    [Header("TopContent")]
    [SerializeField]
    private Text expertiseTypeText;

    [SerializeField]
    private Image expertiseImage;

    [Header("BottomContent")]
    [SerializeField]
    private Text tierHeaderText;

    [SerializeField]
    private Text infoText;

    [SerializeField]
    private BuildProjectMeters projectMeters;

    [SerializeField]
    private Image expertiseProgressMeter;

    [SerializeField]
    private GameObject[] stars;

    [SerializeField]
    private LayoutGroup progressLayoutGroup;

    private ExpertiseBuilding building;
}
