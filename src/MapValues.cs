/*
 * Designer-tuned numbers for the map simulation, stored as a Unity asset and grouped under
 * inspector headers for cities, monuments, followers and migration, filler huts, harbours, farms
 * and ores. The class has no behaviour of its own; other code reads the public fields. Values
 * saved in an asset override the initializers written here, which only seed a newly created asset.
 * Tooltip attaches help text to the single field that follows it, and Range limits the inspector
 * slider but not writes made from code.
 */
using UnityEngine;

/// <summary>
/// CreateAssetMenu adds a Values &gt; Map Values entry to the asset creation menu, with MapValues
/// as the default file name; order only sorts that entry among its siblings.
/// </summary>
[CreateAssetMenu(fileName = "MapValues", menuName = "Values/Map Values", order = 0)]
public class MapValues : ScriptableObject
{
    [Header("City")]
    [Tooltip("Amount of water close to city location necessary to build it")]
    public float necessaryEnergyForCity;

    [Tooltip("In steps, how large is a city's influence?")]
    public int cityInfluenceRange = 20;

    [Tooltip("How many tiles are the minimum between cities?")]
    public int tilesBetweenCities;

    [Tooltip("In steps, how large is a city's boundary?")]
    public int cityBoundariesCircle;

    /// <summary>
    /// The slider's upper bound comes from the constant below, so raising CityBorderDetailMax
    /// widens the allowed range for every MapValues asset at once.
    /// </summary>
    [Range(1, CityBorderDetailMax)]
    public int cityBorderDetail = 1;
    /// <summary>
    /// A const is compile-time and never serialized, so this cap is one value shared by all assets
    /// rather than a per-asset setting.
    /// </summary>
    [Tooltip("How close together are the points in the border. Should be a number between 1 and 20")]
    public const int CityBorderDetailMax = 20;

    public float borderHeightOverGround;

    public float borderMaxAllowedHeight;

    [Tooltip("How many steps in from the city boundary are the huts?")]
    public int hutStepsFrom;

    [Tooltip("In what degree angle are hut tiles offset?")]
    public int hutAngleOffset;

    [Tooltip("How many steps between huts in the circle? (used when random hut positions is active)")]
    public int hutStepsBetween;

    [Tooltip("How many steps in from the city are the word feedback buildings?")]
    public int worldFeedbackBuildingsSteps;

    /// <summary>
    /// The initializer allocates three entries, one per building in the order the tooltip gives.
    /// The inspector can resize a serialized array, so code indexing entries 0 to 2 relies on the
    /// asset keeping that length.
    /// </summary>
    [Tooltip("What step offset does each individual world feedback building have? (they are three: first is faith, second is production, third is prosperity)")]
    public int[] worldFeedbackBuildingStepOffsets = new int[3];

    /// <summary>
    /// All three Esteem modifiers default to 1.0, the neutral multiplier, so a fresh asset leaves
    /// Esteem unchanged at every monument stage until someone tunes it.
    /// </summary>
    [Header("City - Monument")]
    [Tooltip("How big of an effect does erecting a monument have on all followers Esteem in the city? (0.0 = 0%, 1.0 = 100%, 2.5 = 250%)")]
    public float erectedEsteemModifier = 1.0f;

    [Tooltip("How big of an effect does upgrading a monument to tier 1 have on all followers Esteem in the city? (0.0 = 0%, 1.0 = 100%, 2.5 = 250%)")]
    public float tier1EsteemModifier = 1.0f;

    [Tooltip("How big of an effect does upgrading a monument to tier 2 have on all followers Esteem in the city? (0.0 = 0%, 1.0 = 100%, 2.5 = 250%)")]
    public float tier2EsteemModifier = 1.0f;

    [Tooltip("How many ages must a city be faithful until a monument can be built?")]
    public int agesRequiredForMonumentMin = 180;
    /// <summary>
    /// Together with the minimum above, this gives a default window of 180 to 240 ages. The
    /// preceding Tooltip attaches only to the minimum field, so this field shows no help text.
    /// </summary>
    public int agesRequiredForMonumentMax = 240;
    

    [Tooltip("How many resources must be considered abundant for a monument to be built?")]
    public int abundantResourcesRequiredForMonument = 2;

    [Tooltip("How long before a death hut is removed?")]
    public int deathHutDuration;

    [Tooltip("How long before a razed town despawns")]
    public int razeDespawnThreshold;

    [Tooltip("How many feedback Objects can there be in a city?")]
    public int feedbackObjectCap;

    [Tooltip("Base energy drain is multiplied by inhabitants count (followers + children).")]
    public int cityEnergyDrainBase;

    [Tooltip("Radius for the energy drain.")]
    public int cityEnergyDrainRadius;

    /// <summary>
    /// An AnimationCurve is sampled by its X value, so keys are placed at inhabitant counts and
    /// values between keys are interpolated. For example, keys at (0, 1) and (20, 2) give a
    /// multiplier of 1.5 at 10 inhabitants.
    /// </summary>
    [Tooltip("What multiplier should be used on the base drain at a certain inhabitants amount (followers + children). Y = multiplier, X = inhabitants.")]
    public AnimationCurve cityEnergyDrainMultiplier;

    /// <summary>
    /// Declared as uint, so the inspector cannot store a negative age count here, unlike the int
    /// fields around it.
    /// </summary>
    [Tooltip("For how many ages is a city considered new? (city migration timers on the same island are reset if a new city is razed)")]
    public uint newCityAges;

    [Header("City - Followers & Migration")]
    [Tooltip("How many followers can there be in a city?")]
    public int followerCap;

    [Tooltip("How many followers does a city need to have before followers can move from it?")]
    public int followersNeededToMove;

    [Tooltip("How many time units must pass between follower migrations from one city?")]
    public int cityMigrateCooldown;

    [Tooltip("How often, in time units, can the same follower migrate?")]
    public int followerMigrateCooldown;

    [Tooltip("How many time units must pass between the creation of new cities (per island)?")]
    public int islandBuildCityCooldown;

    /// <summary>
    /// Range(0, 1) turns this into a probability slider: 0 and 1 are the two extremes, and 0.25
    /// means one chance in four.
    /// </summary>
    [Tooltip("How big of a chance of followers looking for cities applicable to ANY commandments as opposed to ALL commandments?")]
    [Range(0, 1)]
    public float lookForAnyCityChance;

    [Header("City - Filler huts")]
    [Tooltip("How much is the tile domain radius reduced when placing filler huts?")]
    public int fillerHutSpawnAreaReduction;

    [Tooltip("How big of a distance must there be between the city center and filler huts?")]
    public int fillerHutClearDistanceCenter;

    [Tooltip("How big of a distance must there be between the follower huts & world feedback buildings center and filler huts?")]
    public int fillerHutClearDistanceHut;

    /// <summary>
    /// This is a fraction rather than a percent, so 0.25 covers a quarter of the candidate tiles.
    /// Unlike lookForAnyCityChance it has no Range attribute, so the inspector also accepts values
    /// outside 0 to 1.
    /// </summary>
    [Tooltip("What percentage of tiles will have filler huts (they are randomly placed)? (0.0 = 0%, 1.0 = 100%)")]
    public float fillerHutSaturation;

    [Header("City - Harbour")]
    [Tooltip("What is the minumum tile amount of type Coast for a harbour to be spawned?")]
    public int harbourSpawnMinTileCount;

    [Tooltip("What is the maximum tile distance from a city where a harbours can be built (checks influence tiles)")]
    public int harbourMaxDistance;

    /// <summary>
    /// This is the same kind of fraction as fillerHutSaturation, and it has no Range limit either.
    /// </summary>
    [Tooltip("What percentage of tiles will have harbour buildings (they are randomly placed)? (0.0 = 0%, 1.0 = 100%)")]
    public float harbourBuildingSaturation;

    [Tooltip("How far away should stuff spawn into the water?")]
    public MinMaxFloat harbourMooringOffset;

    [Header("Farm")]
    [Tooltip("Whats the max limit of crops allowed on a farm?")]
    public int maxCrops;

    [Tooltip("What amount of water is drained from farm tiles each update? (this exact amount is drained from the center farm tile, the extra tiles and a filled circle of additional tiles are also drained by a smaller amount based on this value)")]
    public float farmEnergyDrain;

    public int farmDrainRadius = 4;

    [Tooltip("Every N time units, one crop decays")]
    public int cropDecayFrequency;

    [Tooltip("The minimum amount of water a tile needs to have in order for followers to build farms on them")]
    public float farmBuildMinEnergyAmount;

    [Tooltip("Time units before a farm is abandoned")]
    public int farmTimeUnitsBeforeAbandoned;

    [Tooltip("The avarage amount of energy in the drain radius needed before the farm is destroyed")]
    public float farmMinEnergyBeforeDestroyed;

    /// <summary>
    /// Space inserts ten pixels of inspector spacing. Here it splits the obsidian requirement, the
    /// chunk limits, the lode sizes, the biome bonus and the overgrowth multipliers into visual
    /// groups without affecting any data.
    /// </summary>
    [Header("Ore")]
    [Space(10)]
    [Tooltip("What is the minimum amount of volcanic tiles required for a lode to be valid for obsidian placement?")]
    public int minObsidianVolcanicTiles = 20;

    [Space(10)]
    [Tooltip("Whats the min of start chunks in an ore? (is randomized between min and max)")]
    public int oreMinStartChunks;

    [Tooltip("Whats the max limit of chunks allowed on a mine?")]
    public int oreMaxChunks;

    [Tooltip("How many tiles are the minimum between ores?")]
    public int tilesBetweenOres;

    [Tooltip("How many ages does it take for ores to increase in chunks?")]
    public int oreUpdateFrequency;

    /// <summary>
    /// Every lode type starts with the same MinMaxInt(4, 8) range, and each type can be tuned
    /// separately in the asset.
    /// </summary>
    [Space(10)]
    [Tooltip("What is the amount of ores generated in a metal lode? (is randomized between min and max)")]
    public MinMaxInt metalOresPerLode = new MinMaxInt(4, 8);

    [Tooltip("What is the amount of ores generated in a gem lode? (is randomized between min and max)")]
    public MinMaxInt gemOresPerLode = new MinMaxInt(4, 8);

    [Tooltip("What is the amount of ores generated in a gold lode? (is randomized between min and max)")]
    public MinMaxInt goldOresPerLode = new MinMaxInt(4, 8);

    [Tooltip("What is the amount of ores generated in a obsidian lode? (is randomized between min and max)")]
    public MinMaxInt obsidianOresPerLode = new MinMaxInt(4, 8);

    [Space(10)]
    [Tooltip("How many extra ores are created if lode has preferred biome tiles? (gems prefer mountain egde, obsidian prefer volcanic)")]
    public int extraOresInPreferredBiome = 2;

    [Tooltip("How many percent of ores are placed in preferred biome? (0.5 = 50%)")]
    public float preferredBiomePercent = 0.5f;

    /// <summary>
    /// Both multipliers scale the standard work time, so values above 1.0 make mining slower. With
    /// the defaults, savannah work takes 1.25 times the base and dry jungle 1.5 times. Extreme
    /// overgrowth is not covered here; Mine.CanBeWorkedByOvergrowth gates it separately through the
    /// tech tree.
    /// </summary>
    [Space(10)]
    [Tooltip("By what multiplier is work time affected when working a mine in the savannah (slightly overgrowth)? Multiplies the standard value (1.5 = 150%)")]
    public float slightOvergrowthWorkTimeMultiplier = 1.25f;

    [Tooltip("By what multiplier is work time affected when working a mine in dry jungle (moderate overgrowth)? Multiplies the standard value (1.5 = 150%)")]
    public float moderateOvergrowthWorkTimeMultiplier = 1.5f;

    [Tooltip("How many timeunits does a destroyed mine burn for?")]
    public int razedMineBurningTime = 200;
}
