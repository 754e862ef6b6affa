/*
 * Shows a selected animal in the selection popup: fertility and water as localized level words,
 * hunger as an image fill, habitat name with a biome picture, and a per-type icon, title and
 * description. OpenPage takes the animal from the popup's current object, subscribes to its birth
 * and death events and fills every field. UpdatePage refreshes only fertility and hunger, and
 * ClosePage unsubscribes from the events. A death closes the popup, and a birth hides the
 * selection notifier of the animal passed by the event.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class SelectAnimalPage : SelectPage
{
    public override SelectPopup.Mode GetMode
    {
        get
        {
            return SelectPopup.Mode.Animal;
        }
    }

    public override void OpenPage()
    {
        // The animal from the previous open is kept so the selection sound at the end plays only
        // when a different animal is chosen; ClosePage leaves the field set, so reopening the same
        // animal stays silent.
        Animal previousAnimal = this.animal;
        this.animal = (this.popup.CurrentObject as SpecificObject).animal;
        // Both handlers stay subscribed until ClosePage removes them, so a death while the page is
        // open closes the popup.
        this.animal.OnBirth += this.AnimalBirth;
        this.animal.OnDeath += this.AnimalDeath;
        // Fertility reads HIGH once it reaches half of fertilityPop: with fertilityPop 10 the
        // threshold is 5, so fertility 5 shows HIGH and 4.9 shows LOW.
        float highFertilityThreshold = this.animal.aValues.fertilityPop * 0.5f;
        this.fertilityValueText.text = ((this.animal.fertility >= highFertilityThreshold) ? LocalizationUtility.GetTextValue("VALUES_HIGH") : LocalizationUtility.GetTextValue("VALUES_LOW"));
        // The fill is the share of foodMax still held, e.g. food 30 of foodMax 60 gives 0.5; food
        // at or below zero leaves the fill at 0 instead of a negative amount.
        float foodFraction = 0.0f;
        if (this.animal.food > 0f)
        {
            foodFraction = this.animal.food / this.animal.aValues.foodMax;
        }
        this.hungerFill.fillAmount = foodFraction;
        // Only the first preferred habitat is shown; a type other than Desert, Savannah or Jungle
        // leaves the biome sprite as it was from the previous open.
        Tile.Type[] habitatPreferredTypes = this.animal.aValues.habitatPreferredTypes;
        this.habitatValueText.text = habitatPreferredTypes[0].ToString();
        Tile.Type type = habitatPreferredTypes[0];
        if (type != Tile.Type.Desert)
        {
            if (type != Tile.Type.Savannah)
            {
                if (type == Tile.Type.Jungle)
                {
                    this.biomeImage.sprite = this.jungleSprite;
                }
            }
            else
            {
                this.biomeImage.sprite = this.savanhaSprite;
            }
        }
        else
        {
            this.biomeImage.sprite = this.desertSprite;
        }
        string titleKey = string.Empty;
        string infoKey = string.Empty;
        // Each listed type sets the title and info keys, icon and water need; an unlisted type
        // keeps both keys empty and leaves the icon and water text unchanged.
        switch (this.animal.animalType)
        {
            case AnimalType.Antelope:
                titleKey = "POPUP_SELECTABLE_ANIMAL_TITLE_ANTELOPE";
                infoKey = "POPUP_SELECTABLE_ANIMAL_INFO_ANTELOPE";
                this.animalTypeImage.sprite = this.antelopeSprite;
                this.waterValueText.text = LocalizationUtility.GetTextValue("VALUES_MEDIUM");
                break;
            case AnimalType.Lion:
                titleKey = "POPUP_SELECTABLE_ANIMAL_TITLE_LION";
                infoKey = "POPUP_SELECTABLE_ANIMAL_INFO_LION";
                this.animalTypeImage.sprite = this.lionSprite;
                this.waterValueText.text = LocalizationUtility.GetTextValue("VALUES_LOW");
                break;
            case AnimalType.Ostrich:
                titleKey = "POPUP_SELECTABLE_ANIMAL_TITLE_OSTRICH";
                infoKey = "POPUP_SELECTABLE_ANIMAL_INFO_OSTRICH";
                this.animalTypeImage.sprite = this.ostrichSprite;
                this.waterValueText.text = LocalizationUtility.GetTextValue("VALUES_LOW");
                break;
            case AnimalType.Hyena:
                titleKey = "POPUP_SELECTABLE_ANIMAL_TITLE_HYENA";
                infoKey = "POPUP_SELECTABLE_ANIMAL_INFO_HYENA";
                this.animalTypeImage.sprite = this.hyenaSprite;
                this.waterValueText.text = LocalizationUtility.GetTextValue("VALUES_LOW");
                break;
            case AnimalType.Hippo:
                titleKey = "POPUP_SELECTABLE_ANIMAL_TITLE_HIPPO";
                infoKey = "POPUP_SELECTABLE_ANIMAL_INFO_HIPPO";
                this.animalTypeImage.sprite = this.hippoSprite;
                this.waterValueText.text = LocalizationUtility.GetTextValue("VALUES_HIGH");
                break;
        }
        this.popup.SetHeader(this.headerSprite, KeyString.FromParams(new KeyString[] { KeyString.Key("POPUP_SELECTABLE_ANIMAL_TITLE_ANIMAL") }));
        this.animalTypeText.text = LocalizationUtility.GetTextValue(titleKey);
        this.animalInfoText.text = LocalizationUtility.GetTextValue(infoKey);
        if (previousAnimal != this.animal)
        {
            SFXPlayer.Instance.PlaySelectObjectOneShot(SFXStoreUI.GetSelectAnimalByType(this.animal.animalType), 1f, true);
        }
    }

    public override void UpdatePage()
    {
        float highFertilityThreshold = this.animal.aValues.fertilityPop * 0.5f;
        this.fertilityValueText.text = ((this.animal.fertility >= highFertilityThreshold) ? LocalizationUtility.GetTextValue("VALUES_HIGH") : LocalizationUtility.GetTextValue("VALUES_LOW"));
        float foodFraction = 0.0f;
        if (this.animal.food > 0f)
        {
            foodFraction = this.animal.food / this.animal.aValues.foodMax;
        }
        this.hungerFill.fillAmount = foodFraction;
    }

    /// <summary>
    /// Raised by the shown animal's OnDeath, so the popup closes instead of going on showing a dead
    /// animal.
    /// </summary>
    private void AnimalDeath(Animal animal)
    {
        this.popup.Close();
    }

    private void AnimalBirth(Animal animal)
    {
        // Hides the selection notifier on the animal passed by OnBirth, found through its
        // SpecificObject component.
        animal.GetComponent<SpecificObject>().GetSelectionNotifier.SetActive(false);
    }

    public override void ClosePage()
    {
        // Unity's object check also skips unsubscribing when the animal has been destroyed; new
        // delegates built from the same methods remove the handlers added in OpenPage.
        if (this.animal)
        {
            this.animal.OnDeath -= new Action<Animal>(this.AnimalDeath);
            this.animal.OnBirth -= new Action<Animal>(this.AnimalBirth);
        }
    }

    [SerializeField]
    private Sprite headerSprite;

    [SerializeField]
    private Image animalTypeImage;

    [SerializeField]
    private Text animalTypeText;

    [SerializeField]
    private Text animalInfoText;

    [SerializeField]
    private Sprite antelopeSprite;

    [SerializeField]
    private Sprite lionSprite;

    [SerializeField]
    private Sprite ostrichSprite;

    [SerializeField]
    private Sprite hyenaSprite;

    [SerializeField]
    private Sprite hippoSprite;

    [SerializeField]
    private Image biomeImage;

    [SerializeField]
    private Sprite jungleSprite;

    [SerializeField]
    private Sprite desertSprite;

    [SerializeField]
    private Sprite savanhaSprite;

    [SerializeField]
    private Text fertilityValueText;

    [SerializeField]
    private Image hungerFill;

    [SerializeField]
    private Text habitatValueText;

    [SerializeField]
    private Text waterValueText;

    /// <summary>
    /// Animal currently shown; set in OpenPage and not cleared on close.
    /// </summary>
    private Animal animal;
}
