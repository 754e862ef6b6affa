/*
 * Holds designer-tuned numbers for random fortune and misfortune events and for game-pace checks,
 * as an asset created from the editor's Values menu. Most events carry one value per game phase
 * (early, mid and late), so a caller picks the field that matches the current pace. The
 * insatiable-hunger kill fraction has only early and mid fields. The two lookup methods test an
 * animal type against the configured lists by a linear scan. GamePace reads the city, faith and
 * food cycle thresholds through Values.Fortune.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FortuneValues", menuName = "Values/Fortune Values", order = 16)]
public class FortuneValues : ScriptableObject
{
    [Header("General Options")]
    public MinMaxInt minMaxTriggerTime = new MinMaxInt(100, 300);

    [Header("Blessed Rainfall")]
    [Tooltip("How many rivers is the maximum count for blessed rainfall to happen?")]
    public int blessedRainfallRiversMax = 1;

    [Header("Dry Rivers")]
    [Tooltip("How many rivers do an inhabitated island need to trigger this unfortune?")]
    public int numRiversRequirement = 6;
    [Tooltip("How many rivers are not dried out in early game?")]
    public int numRiversRemainedEarly = 4;
    [Tooltip("How many rivers are not dried out in mid game?")]  
    public int numRiversRemainedMid = 3;
    [Tooltip("How many rivers are not dried out in late game?")]
    public int numRiversRemainedLate = 2;

    [Header("Winds of Cultivation (berry bush spread)")]
    [Tooltip("How many berry bushes CAN be in range of a city? If any city has this count or lower on an island, this fortune CAN happen.")]
    public int cultivateRequirementBerryBusheCount = 2;
    [Tooltip("How many berries are planted early game? (random count between these)")]
    public MinMaxInt windBerryCountEarly = new MinMaxInt(1, 2);
    [Tooltip("How many berries are planted mid game? (random count between these)")]
    public MinMaxInt windBerryCountMid = new MinMaxInt(2, 4);
    [Tooltip("How many berries are planted late game? (random count between these)")]
    public MinMaxInt windBerryCountLate = new MinMaxInt(5, 10);

    [Header("Work Strike (unfaithful don't work)")]
    [Tooltip("How many periods does the work strike last for in early game?")]
    public int workStrikePeriodsEarly = 2;
    [Tooltip("How many periods does the work strike last for in mid game?")]
    public int workStrikePeriodsMid = 3;
    [Tooltip("How many periods does the work strike last for in late game?")]
    public int workStrikePeriodsLate = 4;

    [Header("Withering Berries")]
    [Tooltip("How many berry bushes must be in range of a city?")]
    public int witheringRequirementBerryBusheCount = 2;
    /// <summary>
    /// The Range attribute limits inspector editing to a fraction between 0 and 1, and the three
    /// withering values grow from early to late game.
    /// </summary>
    [Range(0f, 1f)]
    [Tooltip("How many berries withers in early game?")]
    public float witherBerriesPercentEarly = 0.30f;
    [Range(0f, 1f)]
    [Tooltip("How many berries withers in mid game?")]
    public float witherBerriesPercentMid = 0.50f;
    [Range(0f, 1f)]
    [Tooltip("How many berries withers in late game?")]
    public float witherBerriesPercentLate = 0.75f;

    [Header("Friendly Neighbours")]
    [Range(0f, 200f)]
    [Tooltip("How much is relations increased in early game?")]
    public float friendlyNeighboursEarly = 25f;
    [Range(0f, 200f)]
    [Tooltip("How much is relations increased in mid game?")]
    public float friendlyNeighboursMid = 50f;
    [Range(0f, 200f)]
    [Tooltip("How much is relations increased in late game?")]
    public float friendlyNeighboursLate = 100f;

    [Header("Ravenous Animals (eat vegetation)")]
    [Tooltip("How many rivers do a island need to have for this misfortune to start")]
    public int ravenousRiverRequirement = 3;
    [Tooltip("How long will the animals be ravenous for")]
    public float ravenousDuration = 60f;
    /// <summary>
    /// IsRavenousType scans this array, so an empty array makes it return false for every animal
    /// type.
    /// </summary>
    public AnimalType[] ravenousTypes = new AnimalType[] { AnimalType.Antelope, AnimalType.Ostrich };

    [Header("Rabid Animals (hunt followers)")]
    [Tooltip("How many dangerous animals must there be inside a city's borders for this to trigger?")]
    public int rabidAnimalsInBorder = 1;
    /// <summary>
    /// IsRabidType scans this array, so listing a type here is what makes that type count as rabid.
    /// </summary>
    public AnimalType[] rabidTypes = new AnimalType[] { AnimalType.Lion, AnimalType.Hyena };

    [Header("Insatiable Hunger (hunt prey animals)")]
    [Tooltip("How many friendly animals must there be inside a city's borders for this to trigger?")]
    public int insatiableAnimalsInBorder = 3;
    /// <summary>
    /// No lookup helper in this class reads the hunter and prey arrays, so callers must read them
    /// directly.
    /// </summary>
    public AnimalType[] insatiableHunters = new AnimalType[] { AnimalType.Lion, AnimalType.Hyena };
    public AnimalType[] insatiablePrey = new AnimalType[] { AnimalType.Antelope, AnimalType.Ostrich };
    [Range(0f, 1f)]
    [Tooltip("How much of a habitat is eaten in Early Game?")]
    public float insatiableEarlyGameKills = 0.2f;
    [Range(0f, 1f)]
    [Tooltip("How much of a habitat is eaten in Mid Game?")]
    public float insatiableMidGameKills = 0.5f;

    [Header("GamePace settings")]
    [Tooltip("number of cities that is needed to progress cycle count?")]
    public int numCitiesCityRequirement = 4;
    [Tooltip("number of cycles that num cities have been met?")]
    public int numCyclesCityRequirement = 3;

    [Tooltip("number of cities with high faith that is needed to progress cycle count?")]
    public int numCitiesFaithRequirement = 3;
    [Tooltip("number of cycles that num cities with high faith have been met?")]
    public int numCyclesFaithRequirement = 2;

    [Tooltip("number of cycles that atleast one city have had alot of food?")]
    public int numCyclesFoodRequirement = 3;

    /// <summary>
    /// Returns true at the first match and false when no entry matches, including when the array is
    /// empty.
    /// </summary>
    public bool IsRavenousType(AnimalType animalType)
    {
        foreach (AnimalType type in ravenousTypes)
        {
            if (type == animalType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same first-match scan as IsRavenousType, but over rabidTypes.
    /// </summary>
    public bool IsRabidType(AnimalType animalType)
    {
        foreach (AnimalType type in rabidTypes)
        {
            if (type == animalType)
            {
                return true;
            }
        }

        return false;
    }
}
