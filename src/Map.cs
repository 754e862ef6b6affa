using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ProtoBuf;
using Smooth.Algebraics;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// The world's content: cities, followers, ores and mines, farms, berry bushes and animal
/// habitats, with the prefabs and folders they are spawned from. Initialize fills a newly
/// generated world and starts the game's systems; after that the map forwards game time to the
/// things that do not follow it themselves (cities, followers, farms, mines, ores and habitats)
/// and raises the events the rest of the game listens to.
/// </summary>
[ProtoContract]
public class Map : GameTimeSystem, ITimeUnitUpdate, IAgeUpdate, ICycleUpdate
{
    public static Map current { get; private set; }

    #region Scene references

    [Header("Context")]
    public World world;
    public CommandmentManager cmdManager;
    public MiniMapCamera miniMapCamera;
    [SerializeField] private AdvisorManager advisorManager;

    public War war { get; private set; }

    [Header("Prefabs")]
    public City cityPrefab;
    public Follower followerPrefab;
    public Hut followerHutPrefab;
    public SimpleFollower simpleFollowerPrefab;
    public ConstructionSite constructionSitePrefab;
    public QuickConstruction quickConstruction;
    public DeathHut deathHutPrefab;
    public Ore orePrefab;
    [SerializeField] private OreMesh metalOreMeshPrefab;
    [SerializeField] private OreMesh gemOreMeshPrefab;
    [SerializeField] private OreMesh goldOreMeshPrefab;
    [SerializeField] private OreMesh obsidianOreMeshPrefab;
    public BerryBush berryBushPrefab;
    public FishSchool fishSchoolPrefab;
    public Antelope antelopePrefab;
    public Ostrich ostrichPrefab;
    public Lion lionPrefab;
    public Hyena hyenaPrefab;
    public Hippo hippoPrefab;
    public GameObject[] harbourBuildingDeckPrefabs;
    public GameObject[] harbourBuildingWaterPrefabs;
    [Tooltip("Spawn harbour buildings standing in the water one by one")]
    public bool spawnIndividualWaterBuildings;

    [Header("Farm")]
    public GameObject farmSelectablePrefab;
    public GameObject farmHousePrefab;
    public GameObject abandonedFarmHousePrefab;
    public GameObject fireParticle;
    public GameObject smallCropPrefab;
    public GameObject mediumCropPrefab;
    public GameObject bigCropPrefab;
    [Tooltip("How many crops can be shown on one farm tile?")]
    public int maxCropPerTile = 5;
    [Tooltip("How many crops does a medium crop object stand for?")]
    public int mediumCropThreshold = 2;
    [Tooltip("How many crops does a big crop object stand for?")]
    public int bigCropThreshold = 3;

    [Header("Folders")]
    public Transform cityFolder;
    public Transform constructionSiteFolder;
    public Transform deathHutFolder;
    public Transform deathFollowerFolder;
    public Transform farmFolder;
    public Transform berryBushFolder;
    public Transform fishFolder;
    [SerializeField] private Transform animalFolder;
    [SerializeField] private Transform metalOreFolder;
    [SerializeField] private Transform gemOreFolder;
    [SerializeField] private Transform goldOreFolder;
    [SerializeField] private Transform obsidianOreFolder;

    [Tooltip("Names the followers' objects are given, taken from the end")]
    public List<string> names = new List<string>();

    #endregion

    #region Content

    [System.NonSerialized, ProtoMember(1, AsReference = true)]
    public List<City> cities = new List<City>();

    /// <summary> Filled by the cities, also when they are loaded. </summary>
    [System.NonSerialized]
    public List<Follower> followers = new List<Follower>();

    [System.NonSerialized]
    public List<SimpleFollower> simpleFollowers = new List<SimpleFollower>();

    [System.NonSerialized, ProtoMember(2, AsReference = true)]
    public List<Ore> metalOres = new List<Ore>();
    [System.NonSerialized, ProtoMember(3, AsReference = true)]
    public List<Ore> gemOres = new List<Ore>();
    [System.NonSerialized, ProtoMember(4, AsReference = true)]
    public List<Ore> goldOres = new List<Ore>();
    [System.NonSerialized, ProtoMember(5, AsReference = true)]
    public List<Ore> obsidianOres = new List<Ore>();

    [System.NonSerialized, ProtoMember(6, AsReference = true)]
    public List<Mine> metalMines = new List<Mine>();
    [System.NonSerialized, ProtoMember(7, AsReference = true)]
    public List<Mine> gemMines = new List<Mine>();
    [System.NonSerialized, ProtoMember(8, AsReference = true)]
    public List<Mine> goldMines = new List<Mine>();
    [System.NonSerialized, ProtoMember(9, AsReference = true)]
    public List<Mine> obsidianMines = new List<Mine>();

    [System.NonSerialized, ProtoMember(10, AsReference = true)]
    public List<Farm> farms = new List<Farm>();

    [System.NonSerialized, ProtoMember(11, AsReference = true)]
    public List<BerryBush> berryBushes = new List<BerryBush>();

    [System.NonSerialized, ProtoMember(12)]
    public List<Habitat> antelopeHabitats = new List<Habitat>();
    [System.NonSerialized, ProtoMember(13)]
    public List<Habitat> ostrichHabitats = new List<Habitat>();
    [System.NonSerialized, ProtoMember(14)]
    public List<Habitat> lionHabitats = new List<Habitat>();
    [System.NonSerialized, ProtoMember(15)]
    public List<Habitat> hyenaHabitats = new List<Habitat>();
    [System.NonSerialized, ProtoMember(16)]
    public List<Habitat> hippoHabitats = new List<Habitat>();

    /// <summary> One entry per expertise level gained by any city. </summary>
    [System.NonSerialized, ProtoMember(17)]
    public List<ExpertiseType> expertisesGotten = new List<ExpertiseType>();
    /// <summary> One entry per expertise brought to its highest level by any city. </summary>
    [System.NonSerialized, ProtoMember(18)]
    public List<ExpertiseType> maxLevelExpertises = new List<ExpertiseType>();

    [System.NonSerialized, ProtoMember(19)]
    public bool firstFollowerDied;

    /// <summary> How many followers are on their way to found a city. </summary>
    [System.NonSerialized, ProtoMember(20)]
    public int upcomingCities;

    [ProtoMember(21)]
    private Vector3 firstCityPosition;

    [ProtoMember(22, OverwriteList = true)]
    private bool[] thriving = new bool[(int)AnimalType.Count];

    [ProtoMember(23)]
    private int agesSinceOreUpdate;

    private int lastFollowerCount;

    #endregion

    #region Events

    /// <summary> A new game's world is ready. </summary>
    public event System.Action OnWorldFinishedLoading = delegate { };
    /// <summary> A loaded game's world is ready. </summary>
    public event System.Action OnWorldDeserializesationFinished = delegate { };
    public event System.Action<City> OnCityCreated = delegate { };
    /// <summary> A city lost its last follower. </summary>
    public event System.Action<City> OnCityRaized = delegate { };
    /// <summary> Followers moved into a razed city. </summary>
    public event System.Action<City> OnCityUnraized = delegate { };
    /// <summary> A city left the map for good. </summary>
    public event System.Action<City> OnCityRemoved = delegate { };
    public event System.Action<City, CityTrait> OnCityTraitRevealed = delegate { };
    /// <summary> Only one follower is left in the world. </summary>
    public event System.Action<Follower> OnLastFollower = delegate { };
    /// <summary> The last follower is gone. </summary>
    public UnityEvent OnZeroFollowers = new UnityEvent();
    /// <summary> A follower was born in a city the player renamed. </summary>
    public System.Action OnBirthByRenamedCity = () => { };

    #endregion

    public bool IsCityBeingBuilt { get { return upcomingCities > 0; } }

    public Vector3 FirstCityPosition { get { return firstCityPosition; } }

    private void Awake()
    {
        current = this;
        war = GetComponent<War>();
    }

    private void OnDestroy()
    {
        if (current == this)
            current = null;
    }

    #region New game

    /// <summary>
    /// Runs after the islands are generated: starts the systems, places lodes and ores, animal
    /// habitats and berry bushes, founds the first city with its first followers and raises
    /// OnWorldFinishedLoading.
    /// </summary>
    public IEnumerator Initialize()
    {
        CityCreator.GetInstance().Init();
        GetComponent<GlobalFaith>().Initialize(this);
        GodCurrency.instance.Initialize();
        CalendarProgressionSystem.instance.Initialize();
        advisorManager.Init();
        InformationPanel.instance.Init();
        yield return null;

        var islands = world.islands;
        for (int i = 0; i < islands.Count; i++)
        {
            CreateLodes(islands[i], i);
            PlaceOres(islands[i]);
            yield return null;
        }

        PlaceHabitats();
        yield return null;

        foreach (var island in islands)
        {
            PlaceBerryBushes(island);
        }
        yield return null;

        if (islands.Count > 0)
            CreateFirstCity(islands[0]);
        lastFollowerCount = followers.Count;

        OnWorldFinishedLoading();
    }

    /// <summary>
    /// Splits the island's main land into lodesPerIsland segments around its centre and gives the
    /// island's numbers of metal, gem, gold and obsidian lodes to valid segments; obsidian goes to
    /// segments with enough volcanic tiles.
    /// </summary>
    private void CreateLodes(Island island, int islandIndex)
    {
        var mapValues = Values.map;
        int segmentCount = Mathf.Max(1, Values.island.lodesPerIsland);
        var lodes = new List<Lode>(segmentCount);
        for (int i = 0; i < segmentCount; i++)
        {
            lodes.Add(new Lode { island = island, type = OreType.NoOre });
        }

        float centerX = island.widthCount / 2f;
        float centerY = island.heightCount / 2f;
        float turn = Random.Range(0f, 2f * Mathf.PI);
        foreach (var tile in island.tiles)
        {
            if (!IsLodeTile(tile))
                continue;
            // x counts two tiles per cell, so it is halved to get a round island's true angle.
            float angle = Mathf.Atan2(tile.y - centerY, (tile.x - centerX) * 0.5f) + turn;
            angle = Mathf.Repeat(angle, 2f * Mathf.PI);
            int segment = Mathf.Min(segmentCount - 1, (int)(angle / (2f * Mathf.PI) * segmentCount));
            lodes[segment].tiles.Add(tile);
        }
        island.lodes = lodes;

        var settings = GetIslandSettings(islandIndex);
        var free = lodes.Where(l => l.IsValid).ToList();
        Shuffle(free);

        int obsidianCount = settings.obsidianLodes.RandomValue();
        for (int i = free.Count - 1; i >= 0 && obsidianCount > 0; i--)
        {
            if (free[i].tiles.Count(t => t.type == Tile.Type.Volcanic) >= mapValues.minObsidianVolcanicTiles)
            {
                free[i].type = OreType.Obsidian;
                free.RemoveAt(i);
                obsidianCount--;
            }
        }
        AssignLodes(free, OreType.Gem, settings.gemLodes.RandomValue());
        AssignLodes(free, OreType.Gold, settings.goldLodes.RandomValue());
        AssignLodes(free, OreType.Metal, settings.metalLodes.RandomValue());
    }

    private static bool IsLodeTile(Tile tile)
    {
        return tile.OnMainLand && tile.IsWalkable() && !TileHelpers.IsWater(tile) && !TileHelpers.IsCoastOrBelowSea(tile);
    }

    private static void AssignLodes(List<Lode> free, OreType type, int count)
    {
        for (; count > 0 && free.Count > 0; count--)
        {
            free[free.Count - 1].type = type;
            free.RemoveAt(free.Count - 1);
        }
    }

    private static IslandValues.IslandSettings GetIslandSettings(int islandIndex)
    {
        var islandValues = Values.island;
        switch (islandValues.state)
        {
            case IslandValues.GenerationState.Specific:
                return islandValues.specificIslands[islandIndex];
            case IslandValues.GenerationState.Global:
                return islandValues.globalIslands;
            default:
                return islandValues.isolatedIsland;
        }
    }

    /// <summary>
    /// Places each typed lode's ores. Gems prefer mountain edges and obsidian volcanic ground: a
    /// lode with such tiles gets extra ores, and a share of its ores is placed there first.
    /// </summary>
    private void PlaceOres(Island island)
    {
        var mapValues = Values.map;
        foreach (var lode in island.lodes)
        {
            if (lode.type == OreType.NoOre)
                continue;

            int count = GetOresPerLode(lode.type).RandomValue();
            var preferred = lode.tiles.Where(t => IsPreferredOreTile(lode.type, t)).ToList();
            var others = lode.tiles.Where(t => !IsPreferredOreTile(lode.type, t)).ToList();
            int preferredCount = 0;
            if (preferred.Count > 0)
            {
                count += mapValues.extraOresInPreferredBiome;
                preferredCount = Mathf.RoundToInt(count * mapValues.preferredBiomePercent);
            }

            Shuffle(preferred);
            Shuffle(others);
            int placed = PlaceOresOn(preferred, preferredCount, lode);
            PlaceOresOn(others, count - placed, lode);
        }
    }

    private int PlaceOresOn(List<Tile> candidates, int count, Lode lode)
    {
        int placed = 0;
        for (int i = 0; i < candidates.Count && placed < count; i++)
        {
            var tile = candidates[i];
            if (!tile.isClaimed && !tile.HasAnyFlag() && GenerateOre(tile, lode.tiles, lode, lode.type))
                placed++;
        }
        return placed;
    }

    private static bool IsPreferredOreTile(OreType type, Tile tile)
    {
        switch (type)
        {
            case OreType.Gem:
                return tile.type == Tile.Type.MountainEdge;
            case OreType.Obsidian:
                return tile.type == Tile.Type.Volcanic;
            default:
                return false;
        }
    }

    private static MinMaxInt GetOresPerLode(OreType type)
    {
        var mapValues = Values.map;
        switch (type)
        {
            case OreType.Gem:
                return mapValues.gemOresPerLode;
            case OreType.Gold:
                return mapValues.goldOresPerLode;
            case OreType.Obsidian:
                return mapValues.obsidianOresPerLode;
            default:
                return mapValues.metalOresPerLode;
        }
    }

    /// <summary>
    /// Places the starting habitats of every animal type on random islands, each with its
    /// starting animals.
    /// </summary>
    private void PlaceHabitats()
    {
        var islands = world.islands;
        if (islands.Count == 0)
            return;

        for (int t = 0; t < (int)AnimalType.Count; t++)
        {
            var type = (AnimalType)t;
            var values = Values.AnimalTypeValues(type);
            int habitatCount = values.habitatsStart.RandomValue();
            for (int i = 0; i < habitatCount; i++)
            {
                var island = islands[Random.Range(0, islands.Count)];
                Tile center;
                List<Tile> tiles;
                // As when habitats move, the preferred tile count is dropped if no place has it.
                if (!FindHabitatArea(island, values, true, out center, out tiles)
                    && !FindHabitatArea(island, values, false, out center, out tiles))
                    continue;

                var habitat = new Habitat();
                habitat.Init(type);
                habitat.SetTiles(center, tiles);
                GetHabitatList(type).Add(habitat);

                int inhabitants = values.inhabitantsPerHabitatStart.RandomValue();
                for (int j = 0; j < inhabitants; j++)
                {
                    SpawnAnimal(habitat, tiles);
                }
            }
        }
    }

    private bool FindHabitatArea(Island island, AnimalValues values, bool checkPreferredTileAmounts, out Tile center, out List<Tile> tiles)
    {
        var candidates = island.tiles.Where(t => t.OnMainLand && t.IsWalkable() && !t.ShouldAvoid()
            && values.habitatPreferredTypes.Contains(t.type)).ToList();
        Shuffle(candidates);

        for (int i = 0; i < candidates.Count && i < 100; i++)
        {
            var area = island.FilledCircle(candidates[i], values.habitatRadius).ToList();
            if (checkPreferredTileAmounts && area.Count(t => values.habitatPreferredTypes.Contains(t.type)) < values.habitatPreferredTilesRequired)
                continue;

            center = candidates[i];
            tiles = area;
            return true;
        }

        center = null;
        tiles = null;
        return false;
    }

    private void SpawnAnimal(Habitat habitat, List<Tile> tiles)
    {
        var walkable = tiles.Where(t => t.IsWalkable()).ToList();
        if (walkable.Count == 0)
            return;

        var tile = walkable[Random.Range(0, walkable.Count)];
        var animal = PrefabHelper.Spawn(GetAnimalPrefab(habitat.animalType), tile.point, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f), animalFolder);
        animal.Initialize(tile, habitat, this, habitat.animalType);
        animal.Randomize();
        habitat.AddAnimal(animal);
    }

    private Animal GetAnimalPrefab(AnimalType type)
    {
        switch (type)
        {
            case AnimalType.Antelope:
                return antelopePrefab;
            case AnimalType.Ostrich:
                return ostrichPrefab;
            case AnimalType.Lion:
                return lionPrefab;
            case AnimalType.Hyena:
                return hyenaPrefab;
            default:
                return hippoPrefab;
        }
    }

    /// <summary>
    /// Plants the island's clusters of fully grown berry bushes on main land vegetation, the
    /// clusters at least distanceBetweenClusters apart, each bush within drainRadius of its
    /// cluster's centre.
    /// </summary>
    private void PlaceBerryBushes(Island island)
    {
        var berryValues = Values.berries;
        System.Func<Tile, bool> isVegetation = t => t.OnMainLand && t.IsWalkable() && t.isBiomeType && t.type != Tile.Type.Desert;
        var candidates = island.tiles.Where(isVegetation).ToList();
        Shuffle(candidates);

        var clusterCenters = new List<Tile>();
        int clusterCount = berryValues.spawnClustersCount.RandomValue();
        foreach (var candidate in candidates)
        {
            if (clusterCenters.Count >= clusterCount)
                break;
            if (clusterCenters.Any(c => c.RealDistance(candidate) < berryValues.distanceBetweenClusters))
                continue;
            clusterCenters.Add(candidate);
        }

        foreach (var clusterCenter in clusterCenters)
        {
            var spots = island.FilledCircle(clusterCenter, Mathf.Max(1, berryValues.drainRadius)).ToList();
            Shuffle(spots);
            int bushCount = berryValues.spawnCountPerCluster.RandomValue();
            foreach (var spot in spots)
            {
                if (bushCount <= 0)
                    break;
                // A bush flags its own and its neighbours' tiles Avoid, which keeps bushes apart.
                if (!isVegetation(spot) || spot.HasAnyFlag() || spot.isClaimed)
                    continue;

                var bush = PrefabHelper.Spawn(berryBushPrefab, spot.point, Quaternion.Euler(0f, Random.Range(0, 360), 0f), berryBushFolder);
                bush.Initialize(spot);
                bush.SetToFullyGrown();
                AddBerryBush(bush);
                bushCount--;
            }
        }
    }

    /// <summary>
    /// Founds the first city on the island, fills it with followers up to its starting cap and
    /// gives them and the city the starting values of a first city.
    /// </summary>
    private void CreateFirstCity(Island island)
    {
        Tile center = null;
        IEnumerable<Tile> cityTiles = null;
        var location = island.FindCityLocation();
        if (location.isSome)
        {
            center = location.value._1;
            cityTiles = location.value._2;
        }
        else
        {
            var anyLocation = island.FindAnyCityLocation();
            if (anyLocation.HasValue)
            {
                center = anyLocation.Value._1;
                cityTiles = anyLocation.Value._2;
            }
        }

        if (center == null)
        {
            Debug.LogError("No place for the first city was found", this);
            return;
        }

        var domain = CreateFollowerDomain(center);
        var city = CreateCity(island, center, cityTiles.ToList(), domain, true);
        island.hasEverBeenInhabited = true;
        island.SetToPopulated();

        var followerValues = Values.follower;
        city.cProps.storage.wealth = followerValues.firstCityWealthStart;

        Follower follower;
        while ((follower = city.BirthFollower()) != null)
        {
            follower.food = followerValues.firstFollowersFoodStart.RandomValue();
            follower.fertility = followerValues.firstFollowersFertilityStart.RandomValue();
            follower.age = Mathf.RoundToInt(followerValues.firstFollowersAgeStart.RandomValue());
            follower.hunger = followerValues.firstFollowersHungerStart.RandomValue();
            follower.socialActiveness = followerValues.firstFollowersSocialActivenessStart.RandomValue();
            follower.SetStamina(followerValues.firstFollowersEnergyStart.RandomValue());
            city.cProps.storage.AddResource(Mathf.RoundToInt(followerValues.firstFollowersMetalStart.RandomValue()), Resource.Metal);
        }
    }

    #endregion

    #region Cities

    /// <summary>
    /// The hut tiles of a city centred on the tile: followerCap tiles on the ring hutStepsFrom
    /// inside the city's boundary, evenly around it starting hutAngleOffset degrees round.
    /// </summary>
    public TileDomain CreateFollowerDomain(Tile centerTile)
    {
        var mapValues = Values.map;
        int radius = Mathf.Max(1, mapValues.cityBoundariesCircle - mapValues.hutStepsFrom);
        var ring = new List<Tile>();
        centerTile.island.GetCircle(ring, centerTile.x, centerTile.y, radius);

        var hutTiles = new List<Tile>();
        int count = mapValues.followerCap;
        for (int i = 0; i < count; i++)
        {
            float angle = (mapValues.hutAngleOffset + i * 360f / count) * Mathf.Deg2Rad;
            var tile = ClosestInDirection(ring, centerTile, angle, radius, hutTiles);
            if (tile != null)
                hutTiles.Add(tile);
        }
        return new TileDomain(hutTiles);
    }

    /// <summary>
    /// The tiles of a city's three world feedback buildings (faith, production, prosperity):
    /// on the ring worldFeedbackBuildingsSteps inside the boundary, a third of the way round from
    /// each other and moved on by each building's step offset, leaving out the hut tiles.
    /// </summary>
    public List<Tile> GetWorldFeedbackObjectDomain(Tile centerTile, TileDomain domain)
    {
        var mapValues = Values.map;
        int radius = Mathf.Max(1, mapValues.cityBoundariesCircle - mapValues.worldFeedbackBuildingsSteps);
        var ring = new List<Tile>();
        centerTile.island.GetCircle(ring, centerTile.x, centerTile.y, radius);
        var hutTiles = domain.GetHutCenterTiles().ToList();
        ring.RemoveAll(t => hutTiles.Contains(t));
        // Round the ring, starting from the direction of the first hut.
        float start = mapValues.hutAngleOffset * Mathf.Deg2Rad;
        ring = ring.OrderBy(t => Mathf.Repeat(CellAngle(centerTile, t) - start, 2f * Mathf.PI)).ToList();

        var result = new List<Tile>();
        if (ring.Count == 0)
            return result;
        for (int i = 0; i < 3; i++)
        {
            int offset = i < mapValues.worldFeedbackBuildingStepOffsets.Length ? mapValues.worldFeedbackBuildingStepOffsets[i] : 0;
            int index = ((i * ring.Count / 3 + offset) % ring.Count + ring.Count) % ring.Count;
            result.Add(ring[index]);
        }
        return result;
    }

    private static float CellAngle(Tile center, Tile tile)
    {
        return Mathf.Atan2(tile.y - center.y, (tile.x >> 1) - (center.x >> 1));
    }

    private static Tile ClosestInDirection(List<Tile> ring, Tile center, float angle, int radius, List<Tile> taken)
    {
        float targetX = Mathf.Cos(angle) * radius;
        float targetY = Mathf.Sin(angle) * radius;
        Tile best = null;
        float bestDistance = float.MaxValue;
        foreach (var tile in ring)
        {
            if (taken.Contains(tile))
                continue;
            float dx = (tile.x >> 1) - (center.x >> 1) - targetX;
            float dy = tile.y - center.y - targetY;
            float distance = dx * dx + dy * dy;
            if (distance < bestDistance)
            {
                best = tile;
                bestDistance = distance;
            }
        }
        return best;
    }

    /// <summary>
    /// Builds a city through the CityCreator and adds it to the map and its island; the island's
    /// cooldown for new cities starts again.
    /// </summary>
    public City CreateCity(Island island, Tile centerTile, List<Tile> cityTiles, TileDomain domain, bool addHistoryEvent = true)
    {
        // The city is added after it is built: while it is built, an empty list tells it that it
        // is the first city.
        var city = CityCreator.GetInstance().CreateCity(cityFolder, this, island, centerTile, cityTiles, domain, addHistoryEvent);
        if (cities.Count == 0)
            firstCityPosition = city.transform.position;
        cities.Add(city);
        island.cities.Add(city);
        island.ActivateCityBuiltCooldown();

        if (FeedbackControls.instance)
            FeedbackControls.instance.AddCity(city);

        OnCityCreated(city);
        return city;
    }

    /// <summary>
    /// Takes a city off the map and its island for good, with its followers and the other cities'
    /// relations to it, and destroys it.
    /// </summary>
    public void RemoveCity(City city)
    {
        cities.Remove(city);
        if (city.island != null)
            city.island.cities.Remove(city);
        foreach (var follower in city.followers)
            followers.Remove(follower);
        foreach (var other in cities)
            other.cityRelations.RemoveCityFromRelationsList(city);

        if (FeedbackControls.instance)
            FeedbackControls.instance.RemoveCity(city);

        OnCityRemoved(city);
        Destroy(city.gameObject);
    }

    public int GetUnrazedCityCount()
    {
        int count = 0;
        foreach (var city in cities)
        {
            if (!city.isRazed)
                count++;
        }
        return count;
    }

    public void SignalCityTraitReveal(City city, CityTrait trait)
    {
        OnCityTraitRevealed(city, trait);
    }

    /// <summary>
    /// The city whose name matches the request best, ignoring case: the same name, then a name
    /// starting with it, then one containing it, then the name fewest typing edits away as long
    /// as no more than a third of the name would change. Null when none is close enough.
    /// </summary>
    public static City FindCityFuzzy(string request, IList<City> cities)
    {
        string wanted = request.Trim().ToLowerInvariant();
        if (wanted.Length == 0)
            return null;

        foreach (var city in cities)
        {
            if (city.CityName.ToLowerInvariant() == wanted)
                return city;
        }
        foreach (var city in cities)
        {
            if (city.CityName.ToLowerInvariant().StartsWith(wanted))
                return city;
        }
        foreach (var city in cities)
        {
            if (city.CityName.ToLowerInvariant().Contains(wanted))
                return city;
        }

        City best = null;
        int bestEdits = int.MaxValue;
        foreach (var city in cities)
        {
            string name = city.CityName.ToLowerInvariant();
            int edits = EditDistance(wanted, name);
            if (edits <= name.Length / 3 && edits < bestEdits)
            {
                best = city;
                bestEdits = edits;
            }
        }
        return best;
    }

    private static int EditDistance(string a, string b)
    {
        var previous = new int[b.Length + 1];
        var row = new int[b.Length + 1];
        for (int j = 0; j <= b.Length; j++)
            previous[j] = j;
        for (int i = 1; i <= a.Length; i++)
        {
            row[0] = i;
            for (int j = 1; j <= b.Length; j++)
            {
                int substitution = previous[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1);
                row[j] = Mathf.Min(substitution, Mathf.Min(previous[j] + 1, row[j - 1] + 1));
            }
            var swap = previous;
            previous = row;
            row = swap;
        }
        return previous[b.Length];
    }

    #endregion

    #region Ores and mines

    private List<Ore> GetOreList(OreType type)
    {
        switch (type)
        {
            case OreType.Gem:
                return gemOres;
            case OreType.Gold:
                return goldOres;
            case OreType.Obsidian:
                return obsidianOres;
            default:
                return metalOres;
        }
    }

    private List<Mine> GetMineList(OreType type)
    {
        switch (type)
        {
            case OreType.Gem:
                return gemMines;
            case OreType.Gold:
                return goldMines;
            case OreType.Obsidian:
                return obsidianMines;
            default:
                return metalMines;
        }
    }

    public Transform GetFolderByOreType(OreType type)
    {
        switch (type)
        {
            case OreType.Gem:
                return gemOreFolder;
            case OreType.Gold:
                return goldOreFolder;
            case OreType.Obsidian:
                return obsidianOreFolder;
            default:
                return metalOreFolder;
        }
    }

    public OreMesh CreateOreMeshOfType(OreType type, Transform parent)
    {
        OreMesh prefab;
        switch (type)
        {
            case OreType.Gem:
                prefab = gemOreMeshPrefab;
                break;
            case OreType.Gold:
                prefab = goldOreMeshPrefab;
                break;
            case OreType.Obsidian:
                prefab = obsidianOreMeshPrefab;
                break;
            default:
                prefab = metalOreMeshPrefab;
                break;
        }
        return PrefabHelper.Spawn(prefab, parent);
    }

    /// <summary>
    /// Places an ore centred on the tile, covering the 3 by 3 cells around it, when those tiles
    /// all lie in the lode, are free land and no ore of the island is closer than tilesBetweenOres.
    /// The optional feedback object is spawned on the new ore.
    /// </summary>
    public bool GenerateOre(Tile tile, List<Tile> lodeTiles, Lode lode, OreType type, GameObject feedBack = null)
    {
        var island = tile.island;
        int minDistance = Values.map.tilesBetweenOres;
        foreach (var ores in new[] { metalOres, gemOres, goldOres, obsidianOres })
        {
            foreach (var other in ores)
            {
                if (other.centerTile.island == island && other.centerTile.RealDistance(tile) < minDistance)
                    return false;
            }
        }

        var area = new List<Tile>();
        IslandGetters.GetFilledRectangle(island, area, (tile.x - 2) & ~1, tile.y - 1, 6, 3);
        foreach (var areaTile in area)
        {
            if (areaTile.isClaimed || areaTile.HasAnyFlag() || !areaTile.IsWalkable() || areaTile.HasOre())
                return false;
        }
        foreach (var areaTile in area)
        {
            if (!lodeTiles.Contains(areaTile))
                return false;
        }

        var ore = PrefabHelper.Spawn(orePrefab, GetFolderByOreType(type));
        ore.Initialize(tile, area, lode, type);
        GetOreList(type).Add(ore);
        lode.isUsed = true;
        island.SetDirty(area, Island.DirtyMode.All);

        if (feedBack != null)
            Instantiate(feedBack, ore.transform.position, feedBack.transform.rotation, ore.transform);
        return true;
    }

    /// <summary>
    /// Whether an ore of the type lies within range of the tile on the island.
    /// </summary>
    public bool TileCloseToOre(Tile tile, OreType type, int range, Island island)
    {
        if (type == OreType.NoOre)
            return false;
        foreach (var ore in GetOreList(type))
        {
            if (ore.centerTile.island == island && ore.centerTile.RealDistance(tile) <= range)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a mine on the ore, or restores the razed mine it still has.
    /// </summary>
    public void CreateMine(Ore ore)
    {
        if (ore.mine != null && ore.mine.isRaized)
        {
            ore.mine.UnRaze();
            ore.mine.ShowFireParticles(false);
            return;
        }

        var mine = new Mine(ore, ore.centerTile.island, this);
        GetMineList(ore.oreType).Add(mine);
    }

    /// <summary>
    /// Razes the mine: it burns for razedMineBurningTime time units and stays razed until a mine
    /// is built on its ore again.
    /// </summary>
    public void DestroyMine(Mine mine)
    {
        mine.Raze();
        mine.ore.hasMine = false;
        mine.ShowFireParticles(true);
    }

    /// <summary>
    /// How much work the island's standing mines of the type have to offer.
    /// </summary>
    public int GetTotalMineWork(OreType type, Island island)
    {
        int work = 0;
        foreach (var mine in GetMineList(type))
        {
            if (mine.island == island && !mine.isRaized)
                work += mine.availableWorkTime;
        }
        return work;
    }

    #endregion

    #region Farms

    /// <summary>
    /// A farm on the tile, draining the tiles within farmDrainRadius; the neighbour tiles show as
    /// its fields.
    /// </summary>
    public Farm CreateFarm(Tile tile, List<Tile> neighborTiles)
    {
        var mapValues = Values.map;
        var drainTiles = new List<Tile>();
        IslandGetters.GetFilledCircle(tile.island, drainTiles, tile.x, tile.y, mapValues.farmDrainRadius);

        var farm = new Farm(tile, drainTiles, mapValues.maxCrops, mapValues.cropDecayFrequency);
        if (neighborTiles != null)
        {
            foreach (var extraTile in neighborTiles)
            {
                extraTile.SetType(Tile.Type.FarmExtra);
                extraTile.isObstructed = true;
                farm.extraTiles.Add(extraTile);
            }
            tile.island.SetDirty(neighborTiles, Island.DirtyMode.All);
        }
        tile.island.SetDirty(tile, Island.DirtyMode.All);

        farms.Add(farm);
        farm.UpdateDecoration();
        return farm;
    }

    public Farm GetFarm(Tile tile)
    {
        foreach (var farm in farms)
        {
            if (farm.centerTile == tile)
                return farm;
        }
        return null;
    }

    /// <summary>
    /// A warrior pillages the farm, which then burns for razedMineBurningTime time units before it
    /// is gone; the farm's own people simply take it down.
    /// </summary>
    public void DestroyFarm(Farm farm, bool warrior)
    {
        if (!warrior)
        {
            RemoveFarm(farm);
            return;
        }

        farm.isRaized = true;
        farm.raizeTimer = 0;
        if (farm.farmObject) farm.farmObject.SetActive(false);
        if (farm.pillagedFarmObject) farm.pillagedFarmObject.SetActive(true);
        if (farm.fireParticles) farm.fireParticles.SetActive(true);
    }

    /// <summary>
    /// Takes the farm off the map and its city; its tiles become desert again, which the water
    /// then turns back into vegetation.
    /// </summary>
    private void RemoveFarm(Farm farm)
    {
        farms.Remove(farm);
        foreach (var city in cities)
        {
            city.RemoveFarm(farm);
        }

        farm.ClearDecoration();
        Destroy(farm.selectDummy);

        var tile = farm.centerTile;
        tile.SetType(Tile.Type.Desert);
        tile.isObstructed = false;
        foreach (var extraTile in farm.extraTiles)
        {
            extraTile.SetType(Tile.Type.Desert);
            extraTile.isObstructed = false;
        }
        tile.island.SetDirty(tile, Island.DirtyMode.All);
        tile.island.SetDirty(farm.extraTiles, Island.DirtyMode.All);
    }

    /// <summary>
    /// Grows the farms' crops. A pillaged farm burns down; a farm whose land has dried up is
    /// removed; a farm without crops stands abandoned and is removed after
    /// farmTimeUnitsBeforeAbandoned time units.
    /// </summary>
    private void UpdateFarms()
    {
        var mapValues = Values.map;
        foreach (var farm in farms.ToList())
        {
            if (farm.isRaized)
            {
                if (++farm.raizeTimer >= mapValues.razedMineBurningTime)
                    RemoveFarm(farm);
                continue;
            }

            if (!farm.EnoughEnergyToExist())
            {
                RemoveFarm(farm);
                continue;
            }

            bool wasAbandoned = farm.abandonTimer > 0;
            if (farm.Fertilize())
                farm.abandonTimer = 0;
            else
                farm.abandonTimer++;

            if (farm.abandonTimer > mapValues.farmTimeUnitsBeforeAbandoned)
            {
                RemoveFarm(farm);
                continue;
            }

            if (wasAbandoned != farm.abandonTimer > 0)
                farm.decorationNeedsUpdate = true;
            farm.UpdateDecoration();
        }
    }

    #endregion

    #region Berry bushes

    public void AddBerryBush(BerryBush bush)
    {
        berryBushes.Add(bush);
    }

    public void RemoveBerryBush(BerryBush bush)
    {
        berryBushes.Remove(bush);
    }

    #endregion

    #region Animals

    private List<Habitat> GetHabitatList(AnimalType type)
    {
        switch (type)
        {
            case AnimalType.Antelope:
                return antelopeHabitats;
            case AnimalType.Ostrich:
                return ostrichHabitats;
            case AnimalType.Lion:
                return lionHabitats;
            case AnimalType.Hyena:
                return hyenaHabitats;
            case AnimalType.Hippo:
                return hippoHabitats;
            default:
                return new List<Habitat>();
        }
    }

    public ReadOnlyCollection<Habitat> GetHabitatsByAnimalType(AnimalType type)
    {
        return GetHabitatList(type).AsReadOnly();
    }

    /// <summary>
    /// Adds the animals of the type's habitats that pass the filters (none means all) to result.
    /// </summary>
    public void AddAnimalsOfTypeTo(AnimalType type, List<Animal> result, System.Predicate<Habitat> habitatFilter, System.Predicate<Animal> animalFilter)
    {
        foreach (var habitat in GetHabitatList(type))
        {
            if (habitatFilter == null || habitatFilter(habitat))
                habitat.FillListWithInhabitants(result, animalFilter);
        }
    }

    /// <summary>
    /// Living animals of the type, on the island or on all islands.
    /// </summary>
    public int GetNumAnimalsAliveByType(AnimalType type, Island island = null)
    {
        int count = 0;
        foreach (var habitat in GetHabitatList(type))
        {
            if (island == null || habitat.island == island)
                count += habitat.InhabitantCount;
        }
        return count;
    }

    /// <summary>
    /// Whether any animal that animals of the type eat is alive.
    /// </summary>
    public bool AnyPreyAnimalsAlive(AnimalType type)
    {
        foreach (var prey in Values.AnimalTypeValues(type).eatTargets)
        {
            if (GetNumAnimalsAliveByType(prey) > 0)
                return true;
        }
        return false;
    }

    public bool GetThrivingByAnimalType(AnimalType type)
    {
        return thriving[(int)type];
    }

    /// <summary>
    /// A type thrives while it is alive and every one of its inhabited habitats is full.
    /// </summary>
    public void CheckAnimalsThriving(AnimalType type)
    {
        int maxInHabitat = Values.AnimalTypeValues(type).maxAnimalsInHabitat;
        bool anyAlive = false;
        bool allFull = true;
        foreach (var habitat in GetHabitatList(type))
        {
            if (!habitat.AnyInhabitants)
                continue;
            anyAlive = true;
            if (habitat.InhabitantCount < maxInHabitat)
                allFull = false;
        }
        thriving[(int)type] = anyAlive && allFull;
    }

    /// <summary>
    /// Every animal, newborn or not, is kept under the animal folder.
    /// </summary>
    public void RegisterNewAnimal(Transform animal, AnimalType type)
    {
        animal.SetParent(animalFolder, true);
    }

    /// <summary>
    /// Whether an inhabited habitat of the word's animal lies within city influence range of the
    /// tile on its island.
    /// </summary>
    public bool TileInRangeOfAnimalTypeByWord(Tile tile, Word word)
    {
        foreach (var habitat in GetHabitatList(word.ToAnimalType()))
        {
            if (habitat.island == tile.island && habitat.AnyInhabitants
                && habitat.centerTile.RealDistance(tile) <= Values.map.cityInfluenceRange)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Whether a fish school swims within city influence range of the tile.
    /// </summary>
    public bool TileInRangeOfFish(Tile tile)
    {
        var fishManager = tile.island.fishManager;
        if (fishManager == null)
            return false;
        foreach (var school in fishManager.fishSchools)
        {
            if (school && school.centerTile != null && school.centerTile.RealDistance(tile) <= Values.map.cityInfluenceRange)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Squared distance in grid cells, for comparing distances.
    /// </summary>
    public static int GetSqrDistance(Tile a, Tile b)
    {
        int dx = (a.x >> 1) - (b.x >> 1);
        int dy = a.y - b.y;
        return dx * dx + dy * dy;
    }

    #endregion

    #region Game time

    /// <summary>
    /// Followers and cities take their time unit, the dead leave their cities and grown children
    /// move in; a city without followers is razed and a razed city with followers rebuilt. Farms
    /// grow, razed mines burn out, and the follower count is watched for the last one.
    /// </summary>
    public void TimeUnitUpdate()
    {
        foreach (var follower in followers.ToList())
        {
            if (follower)
                follower.TimeUnitUpdate();
        }

        var cityList = cities.ToList();
        foreach (var city in cityList)
        {
            city.TimeUnitUpdate();
            city.RemoveDeadFollowers();
            city.AddNewFollowers();
        }

        foreach (var city in cityList)
        {
            if (!city.isRazed && city.followers.Count == 0)
            {
                city.RazeCity();
                OnCityRaized(city);
            }
            else if (city.isRazed && city.followers.Count > 0)
            {
                city.UnrazeCity();
                OnCityUnraized(city);
            }
        }

        UpdateFarms();
        UpdateRazedMines();
        CheckFollowerCount();
    }

    private void UpdateRazedMines()
    {
        int burningTime = Values.map.razedMineBurningTime;
        foreach (var mines in new[] { metalMines, gemMines, goldMines, obsidianMines })
        {
            foreach (var mine in mines)
            {
                if (mine.isRaized && mine.raizeTimer < burningTime && ++mine.raizeTimer == burningTime)
                    mine.ShowFireParticles(false);
            }
        }
    }

    private void CheckFollowerCount()
    {
        int count = followers.Count;
        if (count != lastFollowerCount)
        {
            if (count == 1)
                OnLastFollower(followers[0]);
            else if (count == 0)
                OnZeroFollowers.Invoke();
        }
        lastFollowerCount = count;
    }

    /// <summary>
    /// Followers and cities age (a follower past its age dies), razed cities decay, habitats see
    /// whether to move, mines follow their surroundings, ores show their overgrowth and regain
    /// chunks every oreUpdateFrequency ages.
    /// </summary>
    public void AgeUpdate()
    {
        foreach (var follower in followers.ToList())
        {
            if (follower)
            {
                follower.AgeUpdate();
                follower.CheckDeath();
            }
        }

        foreach (var city in cities.ToList())
        {
            city.AgeUpdate();
            city.UpdateRazingOfCity();
        }

        for (int t = 0; t < (int)AnimalType.Count; t++)
        {
            foreach (var habitat in GetHabitatList((AnimalType)t).ToList())
            {
                habitat.OnAgeUpdate();
            }
        }

        foreach (var mines in new[] { metalMines, gemMines, goldMines, obsidianMines })
        {
            foreach (var mine in mines)
            {
                mine.AgeUpdate();
            }
        }

        bool replenish = ++agesSinceOreUpdate >= Mathf.Max(1, Values.map.oreUpdateFrequency);
        if (replenish)
            agesSinceOreUpdate = 0;
        foreach (var ores in new[] { metalOres, gemOres, goldOres, obsidianOres })
        {
            foreach (var ore in ores)
            {
                ore.UpdateOvergrowthVisual();
                if (replenish)
                    ore.AgeUpdate();
            }
        }
    }

    public void CycleUpdate()
    {
        foreach (var city in cities.ToList())
        {
            city.CycleUpdate();
        }
    }

    #endregion

    #region Loading

    /// <summary>
    /// After a load, reconnects what the save does not hold: the cities (and through them the
    /// followers, with their hut tiles taken as saved), ores, mines, farms, berry bushes, animals
    /// and the systems that depend on the map, then raises OnWorldDeserializesationFinished.
    /// </summary>
    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        current = this;

        var cityCreator = CityCreator.GetInstance();
        followers.Clear();
        foreach (var city in cities)
        {
            cityCreator.OnDeserialized(city, this);
            city.followerDomain.RestoreSavedTakenTiles();
        }
        if (FeedbackControls.instance)
            FeedbackControls.instance.OnDeserialized();

        foreach (var ores in new[] { metalOres, gemOres, goldOres, obsidianOres })
        {
            foreach (var ore in ores)
            {
                ore.OnDeserialized(this);
            }
        }
        foreach (var mines in new[] { metalMines, gemMines, goldMines, obsidianMines })
        {
            foreach (var mine in mines)
            {
                mine.OnDeserialized(this);
            }
        }
        foreach (var farm in farms)
        {
            farm.OnDeserialized();
            farm.decorationNeedsUpdate = true;
            farm.UpdateDecoration();
        }
        foreach (var bush in berryBushes)
        {
            bush.OnDeserialized();
        }

        var animals = new List<Animal>();
        for (int t = 0; t < (int)AnimalType.Count; t++)
        {
            foreach (var habitat in GetHabitatList((AnimalType)t))
            {
                animals.Clear();
                habitat.FillListWithInhabitants(animals);
                foreach (var animal in animals)
                {
                    animal.OnDeserialized(habitat, this);
                }
            }
        }

        GetComponent<GlobalFaith>().OnDeserialized(this);
        advisorManager.OnDeserialized();
        InformationPanel.instance.OnDeserialized();
        CalendarProgressionSystem.instance.OnDeserialized();

        lastFollowerCount = followers.Count;
        OnWorldDeserializesationFinished();
    }

    #endregion

    private static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            var swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }
}
