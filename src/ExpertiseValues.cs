/*
 * Editor asset read through Values.expertise, holding the building prefabs, one goal array per
 * expertise type, the type icons and the building-slot limit used by CityExpertise.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ExpertiseValues", menuName = "Values/Expertise Values", order = 20)]
public class ExpertiseValues : ScriptableObject
{
    [Space]
    [Tooltip("Add prefabs here. Only add one of each type.")]
    public ExpertiseBuilding[] buildingPrefabs;

    /// <summary>
    /// Each tier array becomes an Expertise's goals. Because progress resets per level, entry L+1
    /// is the amount needed to go from level L to L+1, and the array length minus one is the
    /// maximum level.
    /// </summary>
    [Header("Granary")]
    [Tooltip("How much gathered food required to get to each expertise level.")]
    public int[] granaryLevelTiers;

    [Header("Mining")]
    [Tooltip("How much gathered minerals required to get to each expertise level.")]
    public int[] miningLevelTiers;

    [Header("Diplomacy")]
    [Tooltip("How many successful alliances required to get to each expertise level.")]
    public int[] diplomacyLevelTiers;

    [Header("Warfare")]
    [Tooltip("How many wars won required to get to each expertise level.")]
    public int[] warfareLevelTiers;

    [Header("Trading")]
    [Tooltip("How many successful trade routes required to get to each expertise level.")]
    public int[] tradeLevelTiers;

    [Header("Construction")]
    [Tooltip("How many building constructed required to get to each expertise level.")]
    public int[] constructionLevelTiers;

    /// <summary>
    /// Icons are read by position in IconSpriteFromType, so the array order must match that switch.
    /// </summary>
    [Header("Sprites")]
    [SerializeField]
    Sprite[] expertiseSprites;

    [Header("General")]
    [Tooltip("The amount of expertises a city can have the same time.")]
    public int maxExpertises = 2;

    public Sprite IconSpriteFromType(ExpertiseType expertiseType)
    {
        // Types outside the six cases, such as None, return null. A sprite array shorter than six
        // throws on the higher indexes.
        switch (expertiseType)
        {
            case ExpertiseType.Diplomacy:
                return expertiseSprites[0];
            case ExpertiseType.Granary:
                return expertiseSprites[1];
            case ExpertiseType.Trading:
                return expertiseSprites[2];
            case ExpertiseType.Warfare:
                return expertiseSprites[3];
            case ExpertiseType.Mining:
                return expertiseSprites[4];
            case ExpertiseType.Construction:
                return expertiseSprites[5];

            default:
                return null;
        }
    }
}
