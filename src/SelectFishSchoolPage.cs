/*
 * Shows a fish school's food amount and respawn rate as LOW, MEDIUM or HIGH bands split at 0.33
 * and 0.66. OpenPage takes the school from the selected object, fills both values, sets the header
 * and plays the select sound only when the school differs from the one shown before; UpdatePage
 * repeats the two value computations.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectFishSchoolPage : SelectPage
{
    public override SelectPopup.Mode GetMode
    {
        get
        {
            return SelectPopup.Mode.FishSchools;
        }
    }

    public override void OpenPage()
    {
        // Kept to compare with the new school; the field is not cleared on close, so reselecting
        // the same school plays no sound.
        FishSchool previousSchool = this.school;
        this.school = (this.popup.CurrentObject as SpecificObject).school;
        float level = 0.0f;
        if (this.school.currentFoodPackages > 0)
        {
            // The amount is the share of the manager's maxFoodPackages, e.g. 4 of 10 packages
            // gives 0.4 and shows MEDIUM.
            level = (float)this.school.currentFoodPackages / (float)IslandFishManager.values.maxFoodPackages;
        }
        this.amountValueText.text = ((level < 0.33f) ? LocalizationUtility.GetTextValue("VALUES_LOW") : ((level < 0.66f) ? LocalizationUtility.GetTextValue("VALUES_MEDIUM") : LocalizationUtility.GetTextValue("VALUES_HIGH")));
        // The same variable is reused for the respawn band; the replenish multiplier is compared
        // with the thresholds directly, and values at or below zero count as 0, which shows LOW.
        level = 0.0f;
        if (this.school.debugGetReplenishMultiplier > 0f)
        {
            level = this.school.debugGetReplenishMultiplier;
        }
        this.RespawnValueText.text = ((level < 0.33f) ? LocalizationUtility.GetTextValue("VALUES_LOW") : ((level < 0.66f) ? LocalizationUtility.GetTextValue("VALUES_MEDIUM") : LocalizationUtility.GetTextValue("VALUES_HIGH")));
        this.popup.SetHeader(this.headerSprite, KeyString.FromParams(new KeyString[] { KeyString.Key("POPUP_SELECTABLE_FISHSCHOOLS_TITLE_FISHSCHOOLS") }));
        if (previousSchool != this.school)
        {
            SFXPlayer.Instance.PlaySelectObjectOneShot(GlobalSFXStore.StoreUI.selectFish, 1f, false);
        }
    }

    public override void UpdatePage()
    {
        float level = 0.0f;
        if (this.school.currentFoodPackages > 0)
        {
            level = (float)this.school.currentFoodPackages / (float)IslandFishManager.values.maxFoodPackages;
        }
        this.amountValueText.text = ((level < 0.33f) ? LocalizationUtility.GetTextValue("VALUES_LOW") : ((level < 0.66f) ? LocalizationUtility.GetTextValue("VALUES_MEDIUM") : LocalizationUtility.GetTextValue("VALUES_HIGH")));
        level = 0.0f;
        if (this.school.debugGetReplenishMultiplier > 0f)
        {
            level = this.school.debugGetReplenishMultiplier;
        }
        this.RespawnValueText.text = ((level < 0.33f) ? LocalizationUtility.GetTextValue("VALUES_LOW") : ((level < 0.66f) ? LocalizationUtility.GetTextValue("VALUES_MEDIUM") : LocalizationUtility.GetTextValue("VALUES_HIGH")));
    }

    public override void ClosePage()
    {
    }

    [SerializeField]
    private Sprite headerSprite;

    [SerializeField]
    private Text amountValueText;

    [SerializeField]
    private Text RespawnValueText;

    private FishSchool school;
}
