/*
 * Popup page for a selected ore deposit. OpenPage picks a sprite and an info text by ore type,
 * sets the name, the amount and whether the ore can be mined, then sets the header and a tutorial
 * flag and plays a selection sound. UpdatePage re-evaluates only the mineability and the amount
 * each frame. InformationPageName overrides the serialized name: metal goes to its own info page
 * and every other ore type to a shared one.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectOrePage : SelectPage {

    [SerializeField] private Sprite headerSprite;

    [SerializeField] private Image oreImage;
    [SerializeField] private Text oreNameText;
    [SerializeField] private Text oreInfoText;
    [SerializeField] private Text amountValueText;
    [SerializeField] private Text mineableValueText;

    [SerializeField] private Sprite metalSprite;
    [SerializeField] private Sprite gemSprite;
    [SerializeField] private Sprite goldSprite;
    [SerializeField] private Sprite obsidianSprite;

    private Ore ore;

    public override SelectPopup.Mode GetMode { get { return SelectPopup.Mode.Ore; } }

    public override string InformationPageName {
        get {
            // Reads the ore, so it is valid only after OpenPage has set it.
            return ore.oreType == OreType.Metal ? "Metal" : "GemsGoldObsidian";
        }
    }

    public override void OpenPage() {
        ore = (popup.CurrentObject as SpecificObject).ore;

        // A type outside these four cases keeps the sprite and the info text from the previously
        // shown ore.
        switch (ore.oreType) {
            case OreType.Metal:
                oreImage.sprite = metalSprite;
                oreInfoText.text = LocalizationUtility.GetTextValue("POPUP_SELECTABLE_INFO_METAL");
                break;
            case OreType.Gem:
                oreImage.sprite = gemSprite;
                oreInfoText.text = LocalizationUtility.GetTextValue("POPUP_SELECTABLE_INFO_GEM");
                break;
            case OreType.Obsidian:
                oreImage.sprite = obsidianSprite;
                oreInfoText.text = LocalizationUtility.GetTextValue("POPUP_SELECTABLE_INFO_OBSIDIAN");
                break;
            case OreType.Gold:
                oreImage.sprite = goldSprite;
                oreInfoText.text = LocalizationUtility.GetTextValue("POPUP_SELECTABLE_INFO_GOLD");
                break;
        }

        // The name shown is the enum name in upper case, not a localized string.
        oreNameText.text = ore.oreType.ToString().ToUpper();

        // The jungle-mining tech bonus makes every ore mineable; without it, a jungle center tile
        // or extreme overgrowth makes it not mineable. For example, with no tech, a non-jungle
        // tile with extreme overgrowth shows No.
        mineableValueText.text = TechTree.Bonuses.AllowedJungleMining() ?
            LocalizationUtility.GetTextValue("DIALOG_YES") :
            ore.centerTile.type == Tile.Type.Jungle ? LocalizationUtility.GetTextValue("DIALOG_NO") :
            ore.GetOvergrowth == Tile.Overgrowth.Extreme ? LocalizationUtility.GetTextValue("DIALOG_NO") :
            LocalizationUtility.GetTextValue("DIALOG_YES");


        amountValueText.text = ore.GetResourceAmount.ToString().ToUpper();

        popup.SetHeader(headerSprite, KeyString.FromParams(KeyString.Key("POPUP_SELECTABLE_ORES_TITLE_ORES")));

        TutorialFlags.Set(TutorialFlags.Flag.OreEverSelected);

        // Metal uses its own clip, and every other ore type shares a second one.
        AudioClip clip = ore.oreType == OreType.Metal
        ? GlobalSFXStore.StoreUI.selectMetalOre
        : GlobalSFXStore.StoreUI.selectOtherOre;

        SFXPlayer.Instance.PlaySelectObjectOneShot(clip);
    }

    public override void UpdatePage() {
        // Same rule as in OpenPage, evaluated each frame, so changes in tech or overgrowth show
        // while the page is open.
        mineableValueText.text = TechTree.Bonuses.AllowedJungleMining() ?
            LocalizationUtility.GetTextValue("DIALOG_YES") :
            ore.centerTile.type == Tile.Type.Jungle ? LocalizationUtility.GetTextValue("DIALOG_NO") :
            ore.GetOvergrowth == Tile.Overgrowth.Extreme ? LocalizationUtility.GetTextValue("DIALOG_NO") :
            LocalizationUtility.GetTextValue("DIALOG_YES");

        amountValueText.text = ore.GetResourceAmount.ToString().ToUpper();
    }

    public override void ClosePage() {
    }
}
