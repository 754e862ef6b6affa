/*
 * Fills the berry bush page of the selection popup from the selected object's BerryBush. OpenPage
 * stores the bush, runs UpdatePage for the first fill, sets the header and plays the select sound
 * on every open; UpdatePage recomputes amount, drain and status text so it can be called
 * repeatedly while the page is open.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class SelectBerriesPage : SelectPage
{
    public override SelectPopup.Mode GetMode
    {
        get
        {
            return SelectPopup.Mode.Berries;
        }
    }

    public override void OpenPage()
    {
        this.bush = (this.popup.CurrentObject as SpecificObject).bush;
        this.UpdatePage();
        this.popup.SetHeader(this.headerSprite, KeyString.FromParams(new KeyString[] { KeyString.Key("POPUP_SELECTABLE_BERRIES_TITLE_BERRIES") }));
        SFXPlayer.Instance.PlaySelectObjectOneShot(GlobalSFXStore.StoreUI.selectBerryBush, 1f, false);
    }

    public override void UpdatePage()
    {
        // A withered bush shows none for amount and drain and only the withering message.
        if (this.bush.IsWithered)
        {
            this.amountValueText.text = LocalizationUtility.GetTextValue("VALUES_NONE");
            this.drainValueText.text = LocalizationUtility.GetTextValue("VALUES_NONE");
            this.additionalText.text = LocalizationUtility.GetTextValue("POPUP_SELECTABLE_INFO_BERRIES_WITHERING");
        }
        else
        {
            float foodFraction = 0.0f;
            if (this.bush.Food > 0)
            {
                // Floats avoid integer division; e.g. Food 5 against startFood.max 10 gives 0.5,
                // which falls in MEDIUM (0.33 up to 0.66), and Food above the max still reads
                // HIGH.
                foodFraction = (float)this.bush.Food / (float)Values.berries.startFood.max;
            }
            this.amountValueText.text = ((foodFraction < 0.33f) ? LocalizationUtility.GetTextValue("VALUES_LOW") : ((foodFraction < 0.66f) ? LocalizationUtility.GetTextValue("VALUES_MEDIUM") : LocalizationUtility.GetTextValue("VALUES_HIGH")));
            // Magic bushes show no drain; any other bush shows HIGH.
            if (this.bush.IsMagicBush)
            {
                this.drainValueText.text = LocalizationUtility.GetTextValue("VALUES_NONE");
            }
            else
            {
                this.drainValueText.text = LocalizationUtility.GetTextValue("VALUES_HIGH");
            }
            // The growing note is cleared once the bush is fully grown.
            if (!this.bush.IsFullyGrown)
            {
                this.additionalText.text = LocalizationUtility.GetTextValue("POPUP_SELECTABLE_INFO_BERRIES_GROWING");
            }
            else
            {
                this.additionalText.text = string.Empty;
            }
        }
    }

    public override void ClosePage()
    {
    }

    [SerializeField]
    private Sprite headerSprite;

    [SerializeField]
    private Text amountValueText;

    [SerializeField]
    private Text drainValueText;

    [SerializeField]
    private Text additionalText;

    private BerryBush bush;
}
