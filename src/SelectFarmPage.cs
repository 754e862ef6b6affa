/*
 * Shows how full a farm's crops are as LOW, MEDIUM or HIGH, computed the same way in OpenPage,
 * which also sets the header, and in UpdatePage.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectFarmPage : SelectPage
{
    public override SelectPopup.Mode GetMode
    {
        get
        {
            return SelectPopup.Mode.Farm;
        }
    }

    public override void OpenPage()
    {
        this.farm = (this.popup.CurrentObject as SpecificObject).farm;
        float cropFraction = 0.0f;
        // Skipping the division at zero crops keeps the fraction 0 even when GetMaxCrops is 0;
        // otherwise e.g. 2 of 3 crops gives 0.67, which is HIGH since it is not below 0.66.
        if (this.farm.crops != 0)
        {
            cropFraction = (float)this.farm.crops / (float)this.farm.GetMaxCrops;
        }
        this.amountValueText.text = ((cropFraction < 0.33f) ? LocalizationUtility.GetTextValue("VALUES_LOW") : ((cropFraction < 0.66f) ? LocalizationUtility.GetTextValue("VALUES_MEDIUM") : LocalizationUtility.GetTextValue("VALUES_HIGH")));
        this.popup.SetHeader(this.headerSprite, KeyString.FromParams(new KeyString[] { KeyString.Key("POPUP_SELECTABLE_FARM_TITLE_FARM") }));
    }

    public override void UpdatePage()
    {
        float cropFraction = 0.0f;
        if (this.farm.crops != 0)
        {
            cropFraction = (float)this.farm.crops / (float)this.farm.GetMaxCrops;
        }
        this.amountValueText.text = ((cropFraction < 0.33f) ? LocalizationUtility.GetTextValue("VALUES_LOW") : ((cropFraction < 0.66f) ? LocalizationUtility.GetTextValue("VALUES_MEDIUM") : LocalizationUtility.GetTextValue("VALUES_HIGH")));
    }

    public override void ClosePage()
    {
    }

    [SerializeField]
    private Sprite headerSprite;

    [SerializeField]
    private Text amountValueText;

    /// <summary>
    /// Farm taken from the selected object in OpenPage and read again by UpdatePage.
    /// </summary>
    private Farm farm;
}
