/*
 * Shows how one city feels about another, using both city symbols, a relation icon and a coloured
 * feeling word. SetInitialValues wires the two city buttons and the opinion. Update then redraws
 * through SetDispositionSprite only when the cached feeling, the alliance or the reach changes.
 * Cities on different islands count as out of reach unless both have a harbor. The entry destroys
 * itself once either city is razed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityOpinionButton : MonoBehaviour
{
    public Image ourCitySprite;
    public TargetCityButton ourTargetCityButton;

    public Image theirCitySprite;
    public TargetCityButton theirTargetCityButton;

    public Image relationSprite;

    public Text feelingText;

    [Space]
    public Sprite warSprite;
    public Sprite allianceSprite;

    public Sprite likeFaceSprite;
    public Sprite dislikeFaceSprite;
    public Sprite indifferentFaceSprite;

    public Color hateColor;
    public Color dislikeColor;
    public Color indifferentColor;
    public Color likeColor;
    public Color loveColor;

    private CityOpinion cityOpinionShown;

    private bool areAllies;
    private CityFeelings feeling = CityFeelings.Indifference;
    private bool wasOutOfReach;

    /// <summary>
    /// Each button gets its symbol image before its target city is set. The entry is then drawn
    /// once at once.
    /// </summary>
    public void SetInitialValues(City ourCity, City theirCity, CityOpinion cityOpinion) {
        ourTargetCityButton.citySymbol = ourCitySprite;
        ourTargetCityButton.SetTargetCity(ourCity);

        theirTargetCityButton.citySymbol = theirCitySprite;
        theirTargetCityButton.SetTargetCity(theirCity);

        cityOpinionShown = cityOpinion;

        SetDispositionSprite();
    }

    void Update() {
        // While the cities are out of reach, that view is redrawn every frame. The flag forces a
        // full redraw once they are back in reach.
        if (IsOutOfReach()) {
            SetAsOutOfReach();
            wasOutOfReach = true;
            return;
        }
        CityFeelings cityFeelings = cityOpinionShown.GetCurrentFeeling();
        bool areAlliedNow = cityOpinionShown.areAllied;
        // Redraws only when the feeling or the alliance changes, or the cities come back in reach;
        // the cache starts as Indifference and not allied.
        if (wasOutOfReach || feeling != cityFeelings || areAlliedNow != areAllies) {
            SetDispositionSprite();
            feeling = cityFeelings;
            areAllies = areAlliedNow;
            wasOutOfReach = false;
        }
    }

    void SetDispositionSprite() {
        // Destroy takes effect only after the current frame, so the rest of this method still runs
        // for the razed entry.
        if (cityOpinionShown.theirCity.isRazed || cityOpinionShown.ourCity.isRazed) {
            Destroy(gameObject);
        }
        if (IsOutOfReach()) {
            SetAsOutOfReach();
            return;
        }

        // War takes precedence over alliance. With neither, the sprite is cleared so the feeling
        // switch below can set a face.
        if (cityOpinionShown.atWar) {
            relationSprite.sprite = warSprite;
        } else if (cityOpinionShown.areAllied) {
            relationSprite.sprite = allianceSprite;
        } else {
            relationSprite.sprite = null;
        }

        string feelingString = string.Empty;
        Color feelingColor = Color.white;

        // A face is set only when no war or alliance icon was chosen above. Hate shares the
        // dislike face and Love the like face, differing only in word and colour. Any other value
        // leaves an empty word in white.
        switch (cityOpinionShown.GetCurrentFeeling()) {
            case CityFeelings.Dislike:
                feelingString = "DISLIKE";
                feelingColor = dislikeColor;
                if (relationSprite.sprite == null) {
                    relationSprite.sprite = dislikeFaceSprite;
                }
                break;
            case CityFeelings.Hate:
                feelingString = "HATE";
                feelingColor = hateColor;
                if (relationSprite.sprite == null) {
                    relationSprite.sprite = dislikeFaceSprite;
                }
                break;
            case CityFeelings.Indifference:
                feelingString = "INDIFFERENT";
                feelingColor = indifferentColor;
                if (relationSprite.sprite == null) {
                    relationSprite.sprite = indifferentFaceSprite;
                }
                break;
            case CityFeelings.Like:
                feelingString = "LIKE";
                feelingColor = likeColor;
                if (relationSprite.sprite == null) {
                    relationSprite.sprite = likeFaceSprite;
                }
                break;
            case CityFeelings.Love:
                feelingString = "LOVE";
                feelingColor = loveColor;
                if (relationSprite.sprite == null) {
                    relationSprite.sprite = likeFaceSprite;
                }
                break;
        }

        feelingText.text = feelingString;
        feelingText.color = feelingColor;
    }

    public void CityButtonClickA() {
        if (cityOpinionShown != null) {
            cityOpinionShown.ourCity.SelectCity();
        }
    }

    public void CityButtonClickB() {
        if (cityOpinionShown != null) {
            cityOpinionShown.theirCity.SelectCity();
        }
    }

    /// <summary>
    /// Uses the indifferent face and colour in place of any war or alliance icon.
    /// </summary>
    private void SetAsOutOfReach() {
        string feelingString = "OUT OF REACH";
        Color feelingColor = indifferentColor;


        relationSprite.sprite = indifferentFaceSprite;
        feelingText.text = feelingString;
        feelingText.color = feelingColor;
    }

    private bool IsOutOfReach() {
        City ourCity = cityOpinionShown.ourCity;
        City theirCity = cityOpinionShown.theirCity;

        // For example, two cities on different islands where only one has a harbor are out of
        // reach. Cities on the same island are never out of reach.
        return ourCity.island != theirCity.island && (!ourCity.HasHarbor || !theirCity.HasHarbor);
    }
}
