using System.Linq;
using UnityEngine;

/// <summary>
/// The Values object of the world scene: it holds the game's tunable values assets and gives them
/// to all code through static members, with the rules computed from them (faith feelings,
/// influence). When a game starts from the custom game menu (_startingFromWorld cleared), the
/// generation numbers come from CustomGameOptions, on copies of the assets.
/// </summary>
public class Values : MonoBehaviour
{
    /// <summary>
    /// Set at startup; the custom game menu clears it, so the next world takes its generation
    /// numbers from CustomGameOptions.
    /// </summary>
    public static bool _startingFromWorld = true;

    [Header("Followers and cities")]
    [SerializeField] private FollowerValues followerValues;
    [SerializeField] private StorageValues storageValues;
    [SerializeField] private CityTraitValues cityTraitValues;
    [SerializeField] private CityFaithValues cityFaithValues;
    [SerializeField] private ExpertiseValues expertiseValues;
    [SerializeField] private TradeValues tradeValues;
    [SerializeField] private DiplomacyValues diplomacyValues;
    [SerializeField] private MonumentValues monumentValues;
    [SerializeField] private ThoughtValues thoughtValues;

    [Header("Player")]
    [SerializeField] private CommandmentValues commandmentValues;
    [SerializeField] private InfluenceValues influence;
    [SerializeField] private GlobalFaithValues globalFaithValues;
    [SerializeField] private WordTreeValues wordTreeValues;
    [SerializeField] private TechTreeUIValues techTreeUIValues;
    [SerializeField] private FortuneValues fortuneValues;
    [SerializeField] private CalendarValues calendarValues;
    [SerializeField] private TwitchValues twitchValues;
    [SerializeField] private PraiseValues praiseValues;

    [Header("World")]
    [SerializeField] private MapValues mapValues;
    [SerializeField] private IslandValues islandValues;
    [SerializeField] private WaterValues waterValues;
    [SerializeField] private BerryBushValues berryBushValues;

    [Header("Animals")]
    [SerializeField] private AnimalValues antelope;
    [SerializeField] private AnimalValues lion;
    [SerializeField] private AnimalValues ostrich;
    [SerializeField] private AnimalValues hyena;
    [SerializeField] private AnimalValues hippo;

    private static Values current;
    private bool initialized;

    /// <summary>
    /// The scene's Values, set up on first use even before its Awake. Once the world is gone the
    /// last one keeps answering, since its assets stay valid.
    /// </summary>
    private static Values Current
    {
        get
        {
            if (current == null)
            {
                var found = FindObjectOfType<Values>();
                if (found != null)
                {
                    found.Initialize();
                }
            }
            return current;
        }
    }

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        current = this;
        if (initialized)
        {
            return;
        }
        initialized = true;
        if (!_startingFromWorld)
        {
            ApplyCustomGameOptions();
            // Only the next world is the custom one; a later plain new game uses the assets.
            _startingFromWorld = true;
        }
    }

    /// <summary>
    /// Swaps in copies of the generation assets carrying the numbers the custom game menu stored.
    /// </summary>
    private void ApplyCustomGameOptions()
    {
        antelope = CustomAnimal(antelope,
            CustomGameOptions.antilopeHabitatStartMin, CustomGameOptions.antilopeHabitatStartMax,
            CustomGameOptions.antilopeInhabitantsStartMin, CustomGameOptions.antilopeInhabitantsStartMax);
        ostrich = CustomAnimal(ostrich,
            CustomGameOptions.ostrichHabitatStartMin, CustomGameOptions.ostrichHabitatStartMax,
            CustomGameOptions.ostrichInhabitantsStartMin, CustomGameOptions.ostrichInhabitantsStartMax);
        hyena = CustomAnimal(hyena,
            CustomGameOptions.hyenaHabitatStartMin, CustomGameOptions.hyenaHabitatStartMax,
            CustomGameOptions.hyenaInhabitantsStartMin, CustomGameOptions.hyenaInhabitantsStartMax);
        lion = CustomAnimal(lion,
            CustomGameOptions.lionHabitatStartMin, CustomGameOptions.lionHabitatStartMax,
            CustomGameOptions.lionInhabitantsStartMin, CustomGameOptions.lionInhabitantsStartMax);
        hippo = CustomAnimal(hippo,
            CustomGameOptions.hippoHabitatStartMin, CustomGameOptions.hippoHabitatStartMax,
            CustomGameOptions.hippoInhabitantsStartMin, CustomGameOptions.hippoInhabitantsStartMax);

        mapValues = Instantiate(mapValues);
        mapValues.metalOresPerLode = new MinMaxInt(CustomGameOptions.metalOresPerLodeMin, CustomGameOptions.metalOresPerLodeMax);
        mapValues.goldOresPerLode = new MinMaxInt(CustomGameOptions.goldOresPerLodeMin, CustomGameOptions.goldOresPerLodeMax);
        mapValues.gemOresPerLode = new MinMaxInt(CustomGameOptions.gemsOresPerLodeMin, CustomGameOptions.gemsOresPerLodeMax);
        mapValues.obsidianOresPerLode = new MinMaxInt(CustomGameOptions.obsidianOresPerLodeMin, CustomGameOptions.obsidianOresPerLodeMax);

        berryBushValues = Instantiate(berryBushValues);
        berryBushValues.spawnClustersCount = new MinMaxInt(CustomGameOptions.berrySpawnClusterCountMin, CustomGameOptions.berrySpawnClusterCountMax);
        berryBushValues.spawnCountPerCluster = new MinMaxInt(CustomGameOptions.berrySpawnPerClusterCountMin, CustomGameOptions.berrySpawnPerClusterCountMax);

        waterValues = Instantiate(waterValues);
        waterValues.waterIterations = CustomGameOptions.waterIterations;
        waterValues.riverCount = new MinMaxInt(CustomGameOptions.riverCountMin, CustomGameOptions.riverCountMax);
        waterValues.riverWater = new MinMaxFloat(CustomGameOptions.riverWaterMin, CustomGameOptions.riverWaterMax);
        waterValues.waterPerTile = CustomGameOptions.waterPerTile;

        islandValues = Instantiate(islandValues);
        islandValues.islandCount = CustomGameOptions.numIslands;
        islandValues.islandSize = CustomGameOptions.islandSize;
    }

    private static AnimalValues CustomAnimal(AnimalValues source, int habitatsMin, int habitatsMax, int inhabitantsMin, int inhabitantsMax)
    {
        var copy = Instantiate(source);
        copy.habitatsStart = new MinMaxInt(habitatsMin, habitatsMax);
        copy.inhabitantsPerHabitatStart = new MinMaxInt(inhabitantsMin, inhabitantsMax);
        return copy;
    }

    public static FollowerValues follower { get { return Current.followerValues; } }
    public static StorageValues storage { get { return Current.storageValues; } }
    public static CityTraitValues cityTraits { get { return Current.cityTraitValues; } }
    public static CityFaithValues cityFaith { get { return Current.cityFaithValues; } }
    public static ExpertiseValues expertise { get { return Current.expertiseValues; } }
    public static TradeValues trade { get { return Current.tradeValues; } }
    public static DiplomacyValues diplomacy { get { return Current.diplomacyValues; } }
    public static MonumentValues Monument { get { return Current.monumentValues; } }
    public static ThoughtValues Thoughts { get { return Current.thoughtValues; } }

    public static CommandmentValues commandment { get { return Current.commandmentValues; } }
    public static InfluenceValues influenceValues { get { return Current.influence; } }
    public static GlobalFaithValues globalFaith { get { return Current.globalFaithValues; } }
    public static WordTreeValues wordTree { get { return Current.wordTreeValues; } }
    public static TechTreeUIValues TechTreeUI { get { return Current.techTreeUIValues; } }
    public static FortuneValues Fortune { get { return Current.fortuneValues; } }
    public static CalendarValues calendar { get { return Current.calendarValues; } }
    public static TwitchValues twitch { get { return Current.twitchValues; } }
    public static PraiseValues PraiseValues { get { return Current.praiseValues; } }

    public static MapValues map { get { return Current.mapValues; } }
    public static IslandValues island { get { return Current.islandValues; } }
    public static WaterValues water { get { return Current.waterValues; } }
    public static BerryBushValues berries { get { return Current.berryBushValues; } }

    public static AnimalValues antelopeValues { get { return Current.antelope; } }
    public static AnimalValues lionValues { get { return Current.lion; } }
    public static AnimalValues ostrichValues { get { return Current.ostrich; } }
    public static AnimalValues hyenaValues { get { return Current.hyena; } }
    public static AnimalValues hippoValues { get { return Current.hippo; } }

    /// <summary>
    /// Null for AnimalType.Count or any type without its own values.
    /// </summary>
    public static AnimalValues AnimalTypeValues(AnimalType type)
    {
        switch (type)
        {
            case AnimalType.Antelope: return antelopeValues;
            case AnimalType.Lion: return lionValues;
            case AnimalType.Ostrich: return ostrichValues;
            case AnimalType.Hyena: return hyenaValues;
            case AnimalType.Hippo: return hippoValues;
            default: return null;
        }
    }

    public static AnimalValues GetAnimalValuesByType(AnimalType type)
    {
        return AnimalTypeValues(type);
    }

    /// <summary>
    /// City faith at or above the love threshold is faithful, below the hate threshold faithless,
    /// and undecided in between (75 and 40 by default).
    /// </summary>
    public static FaithFeeling FeelingFromFaith(float faith)
    {
        var values = cityFaith;
        return faith >= values.loveFaithUnitThreshold ? FaithFeeling.Faithful
            : faith < values.hateFaithUnitThreshold ? FaithFeeling.Faithless
            : FaithFeeling.Undecided;
    }

    public static FaithFeeling FeelingFromCity(City city)
    {
        return FeelingFromFaith(city.CurrentFaith);
    }

    /// <summary>
    /// The influence a city adds to (or, when faithless, takes from) each periodic reward.
    /// </summary>
    public static int InfluenceFromCity(City city)
    {
        var values = influenceValues;
        switch (FeelingFromCity(city))
        {
            case FaithFeeling.Faithful: return values.influenceFaithfulCity;
            case FaithFeeling.Faithless: return values.influenceFaithlessCity;
            default: return values.influenceUndecidedCity;
        }
    }

    /// <summary>
    /// The periodic reward from all cities not razed.
    /// </summary>
    public static int TotalInfluenceReward(Map map)
    {
        return map.cities.Where(city => !city.isRazed).Sum(city => InfluenceFromCity(city));
    }

    /// <summary>
    /// The faith a city gains from a commandment it judged: liked and disliked ones use the city
    /// faith values' effects, neutral ones change nothing.
    /// </summary>
    public static float FaithFromLikeState(CityFaith.CommandmentLikeState likeState)
    {
        switch (likeState)
        {
            case CityFaith.CommandmentLikeState.Liked: return cityFaith.likedCommandmentEffect;
            case CityFaith.CommandmentLikeState.Disliked: return cityFaith.dislikedCommandmentEffect;
            default: return 0f;
        }
    }

    public static int CommandmentInfluenceCost { get { return influenceValues.commandmentCost; } }

    public static int ClampInfluence(int value)
    {
        var values = influenceValues;
        return Mathf.Clamp(value, values.minAmount, values.maxAmount);
    }
}
