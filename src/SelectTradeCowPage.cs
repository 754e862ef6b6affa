/*
 * Popup page for a selected trade cow that shows the resource the cow is hauling as an icon, read
 * from a CowDetails component in the cow's children. UpdatePage swaps the sprite only when the
 * hauled resource changes, and it closes the popup once the cow is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectTradeCowPage : SelectPage {

    [SerializeField] private Sprite headerSprite;
    [SerializeField] private Image haulImage;

    [Header("Resource Sprites")]
    [SerializeField] private Sprite foodSprite;
    [SerializeField] private Sprite metalSprite;
    [SerializeField] private Sprite gemsSprite;
    [SerializeField] private Sprite goldSprite;
    [SerializeField] private Sprite obsidianSprite;
    [SerializeField] private Sprite wealthSprite;

    private SimpleFollower tradeCow;
    CowDetails cowDetails;

    private Resource hauledResource;

    public override SelectPopup.Mode GetMode { get { return SelectPopup.Mode.TradeCow; } }

    public override void OpenPage() {
        // The previous cow is remembered so the bell plays only when a different cow is selected,
        // not when the same one is reopened.
        SimpleFollower prevCow = tradeCow;
        tradeCow = (popup.CurrentObject as SpecificObject).tradeCow;

        cowDetails = tradeCow.GetComponentInChildren<CowDetails>();

        popup.SetHeader(headerSprite, KeyString.FromParams(
                                KeyString.Key("POPUP_SELECTABLE_TRADECOW_TITLE")));

        // Runs once right away so the icon is correct before the first popup Update.
        UpdatePage();

        if (prevCow != tradeCow) {
            SFXPlayer.Instance.PlaySelectObjectOneShot(GlobalSFXStore.Store.animalWatusiBell);
        }
    }

    public override void UpdatePage() {
        // Unity's overloaded == is also true for a destroyed cow, so the popup closes when the cow
        // is removed.
        if (tradeCow == null) {
            popup.Close();
            return;
        }

        // hauledResource persists between opens, so selecting another cow hauling the same
        // resource keeps the sprite that is already shown.
        if (hauledResource != cowDetails.CurrentResource) {
            hauledResource = cowDetails.CurrentResource;
            SetSpriteByResource(hauledResource);
        }

    }

    private void SetSpriteByResource(Resource resource) {
        // Undefined hides the image; any resource not listed below keeps the previous sprite.
        bool haulImageEnabled = resource != Resource.Undefined;
        haulImage.enabled = haulImageEnabled;

        if (!haulImageEnabled) {
            return;
        }

        switch (resource) {
            case Resource.Metal:
                haulImage.sprite = metalSprite;
                break;
            case Resource.Food:
                haulImage.sprite = foodSprite;
                break;
            case Resource.Gems:
                haulImage.sprite = gemsSprite;
                break;
            case Resource.Gold:
                haulImage.sprite = goldSprite;
                break;
            case Resource.Obsidian:
                haulImage.sprite = obsidianSprite;
                break;
            case Resource.Wealth:
                haulImage.sprite = wealthSprite;
                break;
            default:
                break;
        }
    }

    public override void ClosePage() {
    }
}
