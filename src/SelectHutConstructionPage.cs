/*
 * Shows the requirements for unlocking a city's next district hut, using one of three sub-pages
 * chosen by the hut index on the selected object. OpenPage stores the city and index, activates
 * the matching sub-page, fills it through UpdatePage, sets the header with the city's symbol and
 * sets a tutorial flag that ClosePage clears. UpdatePage closes the popup when the city is missing
 * or razed, has no construction site, or has finished building while this index is not the hut
 * being unlocked; otherwise it fills the fields for its index and the shared upper text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectHutConstructionPage : SelectPage
{
    public override SelectPopup.Mode GetMode
    {
        get
        {
            return SelectPopup.Mode.HutConstruction;
        }
    }

    public override void OpenPage()
    {
        // ClosePage sets the city to null, so after a close this is null and the sound plays even
        // for the same city unless it is razed; it is skipped only when OpenPage runs again on the
        // same city without a close in between.
        City previousCity = this._city;
        this._city = (this.popup.CurrentObject as SpecificObject).city;
        this._hutIndex = (this.popup.CurrentObject as SpecificObject).hutConstructionID;
        this.SetSubPage();
        this.UpdatePage();
        this.popup.SetHeader(this._city.citySymbolSprite, KeyString.FromParams(new KeyString[] { KeyString.Key("POPUP_SELECTABLE_CONSTRUCTIONHUT_TITLE") }));
        if (previousCity != this._city && !this._city.isRazed)
        {
            SFXPlayer.Instance.PlaySelectObjectOneShot(GlobalSFXStore.StoreUI.selectDistrict, 1f, false);
        }
        TutorialFlags.Set(TutorialFlags.Flag.DistrictBuildingSelected);
    }

    public override void UpdatePage()
    {
        // The null test comes first so the later checks never read a missing city; the index test
        // only closes the popup once FinishedBuilding is true.
        if (this._city == null || this._city.isRazed || this._city.hutConstructionSite == null || (this._hutIndex != this._city.CurrentHutToUnlockIndex && this._city.FinishedBuilding))
        {
            this.popup.Close();
            return;
        }
        // lockedHuts is indexed by the same hut index as the sub-pages, so index 0, 1 or 2 must
        // exist in both.
        City.HutUnlock hutUnlock = this._city.lockedHuts[this._hutIndex];
        if (this._hutIndex == 0)
        {
            this._subPages[this._hutIndex].foodFill.fillAmount = hutUnlock.GetFoodFraction();
        }
        // The second sub-page shows two expertise requirements, each with tier text, type icon and
        // a white check mark when IsExpertiseAtOrAboveLevel passes with level 2, otherwise a cross
        // tinted _CrossColor.
        if (this._hutIndex == 1)
        {
            this._subPages[this._hutIndex].timeFill.fillAmount = hutUnlock.GetTimeFraction();
            this._subPages[this._hutIndex].exp1TierText.text = hutUnlock.GetExpertiseTierString(0);
            this._subPages[this._hutIndex].exp2TierText.text = hutUnlock.GetExpertiseTierString(1);
            this._subPages[this._hutIndex].exp1TypeImage.sprite = this.GetSpriteFromExpertiseType(hutUnlock.GetExpertiseType(0));
            this._subPages[this._hutIndex].exp2TypeImage.sprite = this.GetSpriteFromExpertiseType(hutUnlock.GetExpertiseType(1));
            this._subPages[this._hutIndex].exp1CheckImage.sprite = (hutUnlock.IsExpertiseAtOrAboveLevel(0, 2) ? this._checkMark : this._cross);
            this._subPages[this._hutIndex].exp2CheckImage.sprite = (hutUnlock.IsExpertiseAtOrAboveLevel(1, 2) ? this._checkMark : this._cross);
            this._subPages[this._hutIndex].exp1CheckImage.color = (hutUnlock.IsExpertiseAtOrAboveLevel(0, 2) ? Color.white : this._CrossColor);
            this._subPages[this._hutIndex].exp2CheckImage.color = (hutUnlock.IsExpertiseAtOrAboveLevel(1, 2) ? Color.white : this._CrossColor);
        }
        // The third sub-page pairs the highest expertise, checked by HaveExpertiseMaxLevel, with
        // the monument tier, checked by whether the city has a monument.
        if (this._hutIndex == 2)
        {
            this._subPages[this._hutIndex].timeFill.fillAmount = hutUnlock.GetTimeFraction();
            this._subPages[this._hutIndex].expTierText.text = hutUnlock.GetHighestExpertiseTierString();
            this._subPages[this._hutIndex].expTypeImage.sprite = this.GetSpriteFromExpertiseType(hutUnlock.GetHighestExpertiseType());
            this._subPages[this._hutIndex].monumentText.text = hutUnlock.GetMonumentTierString();
            this._subPages[this._hutIndex].expCheckImage.sprite = (hutUnlock.HaveExpertiseMaxLevel() ? this._checkMark : this._cross);
            this._subPages[this._hutIndex].monumentCheckImage.sprite = (this._city.Monument.isSome ? this._checkMark : this._cross);
            this._subPages[this._hutIndex].expCheckImage.color = (hutUnlock.HaveExpertiseMaxLevel() ? Color.white : this._CrossColor);
            this._subPages[this._hutIndex].monumentCheckImage.color = (this._city.Monument.isSome ? Color.white : this._CrossColor);
        }
        // Every sub-page gets this line: the localized message depends on RequirementsMet and
        // receives the city name as its format argument.
        this._subPages[this._hutIndex].upperText.text = string.Format(LocalizationUtility.GetTextValue((!hutUnlock.RequirementsMet()) ? "CITY_DISTRICT_UPGRADE_REQUIREMENT_NOT_MET" : "CITY_DISTRICT_UPGRADE_REQUIREMENT_MET"), this._city.CityName);
    }

    public override void ClosePage()
    {
        this._city = null;
        TutorialFlags.Clear(TutorialFlags.Flag.DistrictBuildingSelected);
    }

    private void SetSubPage()
    {
        // Loops over exactly three entries, so _subPages needs at least three; only the entry at
        // the hut index is left active.
        for (int i = 0; i < 3; i++)
        {
            this._subPages[i].parent.SetActive((i == this._hutIndex) ? true : false);
        }
    }

    /// <summary>
    /// None and any unlisted type fall back to the none sprite.
    /// </summary>
    private Sprite GetSpriteFromExpertiseType(ExpertiseType type)
    {
        switch (type)
        {
            case ExpertiseType.Diplomacy:
                return this._expertiseSprites.diplomacy;
            case ExpertiseType.Granary:
                return this._expertiseSprites.granary;
            case ExpertiseType.Trading:
                return this._expertiseSprites.trading;
            case ExpertiseType.Warfare:
                return this._expertiseSprites.warfare;
            case ExpertiseType.Mining:
                return this._expertiseSprites.mining;
            case ExpertiseType.Construction:
                return this._expertiseSprites.construction;
            case ExpertiseType.None:
                return this._expertiseSprites.none;
            default:
                return this._expertiseSprites.none;
        }
    }

    [SerializeField]
    private Sprite _checkMark;

    [SerializeField]
    private Sprite _cross;

    [SerializeField]
    private Color _CrossColor;

    [SerializeField]
    private SelectHutConstructionPage.ExpertiseSprites _expertiseSprites;

    [SerializeField]
    private SelectHutConstructionPage.SubPage[] _subPages;

    private City _city;

    /// <summary>
    /// Which hut the selected object belongs to; picks both the sub-page and the lockedHuts entry.
    /// </summary>
    private int _hutIndex;

    [Serializable]
    private struct ExpertiseSprites
    {
        public Sprite granary;

        public Sprite construction;

        public Sprite mining;

        public Sprite trading;

        public Sprite diplomacy;

        public Sprite warfare;

        public Sprite none;
    }

    /// <summary>
    /// Inspector references for one sub-page; the headers group fields by the sub-page that uses
    /// them, and each entry only needs the ones its index reads.
    /// </summary>
    [Serializable]
    public struct SubPage
    {
        [Header("REFERENCES ALL")]
        public GameObject parent;

        public Text upperText;

        public Image timeFill;

        [Header("REFERENCES FIRST")]
        public Image foodFill;

        [Header("REFERENCES SECOND")]
        public Text exp1TierText;

        public Text exp2TierText;

        public Image exp1TypeImage;

        public Image exp2TypeImage;

        public Image exp1CheckImage;

        public Image exp2CheckImage;

        [Header("REFERENCES THIRD")]
        public Text expTierText;

        public Text monumentText;

        public Image expTypeImage;

        public Image expCheckImage;

        public Image monumentCheckImage;
    }
}
