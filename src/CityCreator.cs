/*
 * Builds new cities and gives each one a symbol and a localized area name. CreateCity steps a
 * rotating counter through a shuffled table of symbol indices and spawns the prefab. It then
 * obstructs tiles around the center and the hut tiles, initializes the city, names it through
 * GenerateCityName and GetAreaNameKey, and links it into every city's relations. Init must run for
 * a new game and OnDeserialized after loading, because both fill the language manager and the
 * candidate name keys that naming reads. Name history lives in two serialized collections: names
 * used per symbol key, and area keys used by any city.
 */
using Smooth.Algebraics;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Pools;
using Smooth.Collections;
using ProtoBuf;

/// <summary>
/// One entry of the symbol table; CreateCity and OnDeserialized pass only its sprite and border
/// material on to the city.
/// </summary>
[System.Serializable]
public class CitySymbol
{
    public string symbolName;
    public Color colorA;
    public Color colorB;
    public Sprite sprite;
    public Material symbolBorderMaterial;
}

[ProtoContract(AsReferenceDefault = true)]
public class CityCreator : MonoBehaviour
{
    /// <summary>
    /// Cached singleton: GetInstance fills it lazily, and OnDestroy clears it so that the creator
    /// in a new scene is looked up again.
    /// </summary>
    private static CityCreator instance;
    public FeedbackControls feedbackControls;
    [SerializeField]
    private GameObject cityPrefab;

    [SerializeField]
    private CitySymbol[] citySymbolSprites;
    [SerializeField]
    private AdvisorManager advisorManager;

    /// <summary>
    /// Static, so it outlives any one creator; it is handed to a new city's trait setup and reset
    /// to null when the creator is destroyed.
    /// </summary>
    private static City latestBuilderCity;
    public static City LatestBuilderCity
    {
        get { return latestBuilderCity; }
        private set { latestBuilderCity = value; }
    }

    /// <summary>
    /// citySymbolNameKey is the prefix of each city's name key, cityAreaNameKey is the language
    /// category that holds all area name keys, and cityAreaDefaultKey is the substring that selects
    /// fallback area names.
    /// </summary>
    [Header("Naming")]

    [SerializeField]
    private string citySymbolNameKey;
    [SerializeField]
    private string cityAreaNameKey;
    [SerializeField]
    private string cityAreaDefaultKey;
    /// <summary>
    /// Each word, tile type and tile flag is turned into upper-case text and matched as a substring
    /// of the area name keys when the city is close to it.
    /// </summary>
    [SerializeField, Tooltip("Words that the city can be named after")]
    private Word[] cityNameableWords;
    [SerializeField,  Tooltip("Tile Types that the city can be named after")]
    private Tile.Type[] cityNameableTileTypes;
    [SerializeField, Tooltip("Tile Flags that the city can be named after")]
    private Tile.Flag[] cityNameableTileFlags;

    /// <summary>
    /// Maps a city name key to the area name keys already given under it, so the same symbol does
    /// not repeat an area name.
    /// </summary>
    [ProtoMember(1)]
    private ProtoWrap.Dictionary<string, List<string>> UsedCityNames;

    private SmartLocalization.LanguageManager languageManager;
    /// <summary>
    /// Not serialized; Init and OnDeserialized refill it from the language manager.
    /// </summary>
    private List<string> allCityAreaNameKeys = Memory.New<List<string>>();
    /// <summary>
    /// Position in cityIDs of the last city created; CreateCity advances it before use.
    /// </summary>
    [ProtoMember(2)]
    private int currentCityId;
    /// <summary>
    /// Shuffled permutation of 0 to n-1 over citySymbolSprites; it is serialized, so the symbol
    /// order survives a save.
    /// </summary>
    [ProtoMember(3, IsPacked = true)]
    private int[] cityIDs;
    /// <summary>
    /// Area keys used by any city; GetAreaNameKey avoids these first and only allows them when
    /// nothing else is left.
    /// </summary>
    [ProtoMember(4)]
    private List<string> usedCityAreaNameKeys;

    public const string TAG = "CityCreator";

    /// <summary>
    /// The tag lookup runs only when the cache is empty or holds a destroyed object, since Unity's
    /// bool conversion treats destroyed objects as false.
    /// </summary>
    public static CityCreator GetInstance()
    {
        if (!instance)
        {
            instance = Tag.GetComponent<CityCreator>(CityCreator.TAG);
        }
        return instance;
    }

    void Awake()
    {
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        instance = null;
        LatestBuilderCity = null;
    }

    public void Init()
    {
        languageManager = SmartLocalization.LanguageManager.Instance;
        // Resets the counter and the name history and reshuffles the symbol order, so each new
        // game gets a fresh sequence.
        currentCityId = 0;
        UsedCityNames = new ProtoWrap.Dictionary<string, List<string>>();
        allCityAreaNameKeys = languageManager.GetKeysWithinCategory(cityAreaNameKey);
        usedCityAreaNameKeys = Memory.New<List<string>>();
        ShuffleIDs();
    }

    /// <summary>
    /// Serialized collections can come back null after loading, for example when they were saved
    /// empty, so they are rebuilt; allCityAreaNameKeys is not serialized and must be fetched again.
    /// </summary>
    [ProtoAfterDeserialization]
    void OnDeserialized()
    {
        if (UsedCityNames == null)
        {
            UsedCityNames = new ProtoWrap.Dictionary<string, List<string>>();
        }
        if (usedCityAreaNameKeys == null)
        {
            usedCityAreaNameKeys = Memory.New<List<string>>();
        }

        languageManager = SmartLocalization.LanguageManager.Instance;
        allCityAreaNameKeys = languageManager.GetKeysWithinCategory(cityAreaNameKey);
    }

    public City CreateCity(Transform p_parent, Map p_map, Island island, Tile p_centerTile, List<Tile> p_cityTiles, TileDomain p_domain, bool addHistoryEvent = true)
    {
        // Pre-increments, then wraps. With 4 symbols and a counter at 0, successive cities get 1,
        // 2, 3, 0, 1, and the counter keeps the wrapped value.
        currentCityId = ++currentCityId % citySymbolSprites.Length;

        // Going through the shuffled table gives each city a random symbol with no repeat within
        // one cycle.
        int spriteIndex = cityIDs[currentCityId];
        var citySymbol = citySymbolSprites[spriteIndex];

        City cityObject = PrefabHelper.Spawn<City>(cityPrefab, p_parent);
        
        // Tiles within radius 3 of the center and radius 2 of each hut center are flagged and
        // recorded in the city's own obstruction set, so they can be released later.
        cityObject.obstructions.AddObstructionAroundTile(p_centerTile, 3, island);
        foreach(Tile tile in p_domain.GetHutCenterTiles())
            cityObject.obstructions.AddObstructionAroundTile(tile, 2, island);


        cityObject.worldFeedbackObjectDomain = p_map.GetWorldFeedbackObjectDomain(p_centerTile, p_domain);

        cityObject.followerDomain = p_domain;
        cityObject.Initialize(spriteIndex, p_centerTile, p_cityTiles, p_map, island,
                              p_map.cmdManager, feedbackControls, citySymbol.sprite, advisorManager, citySymbol.symbolBorderMaterial);
       
        cityObject.name = "City " + currentCityId;

        GenerateCityName(cityObject);

        SetCityStartValues(cityObject);

        // Passes the most recent builder city along with the new one; it is null when none has
        // been set.
        cityObject.cProps.cityTraits.Init(cityObject, LatestBuilderCity);
		
		if (addHistoryEvent)
		    HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCity(HistoryEvents.EventType.CityBuilt, cityObject));

        cityObject.cityRelations.AddAllExistingCitiesToRelationsList();                             //add all existing cities to relations list
        AddNewCityToRelationships(cityObject);                                                      //add new city to all existing cities relations list

        return cityObject;
    }
    
    public void SetCityStartValues(City city)
    {
        city.cProps.storage.wealth = Values.storage.wealthStart;
    }

    /// <summary>
    /// Walks Map.current.cities, so every city in that list gains a relation to the new one.
    /// </summary>
    void AddNewCityToRelationships(City city)
    {
        for (int i = 0; i < Map.current.cities.Count; i++)
        {
            Map.current.cities[i].cityRelations.AddNewCityRelationToRelationsList(city);
        }
    }

    void SetTilesToTerraformed(List<Tile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].terraformed = true;
        }
    }

	/// <summary>
	/// Restores a loaded city's symbol by indexing the table with the city's saved id directly,
	/// rather than going through cityIDs.
	/// </summary>
	public void OnDeserialized(City city, Map map)
	{
        var citySymbol = citySymbolSprites[city.cityID];
        city.OnDeserialized(map, map.cmdManager, feedbackControls, citySymbol.sprite, advisorManager, citySymbol.symbolBorderMaterial);
	}

    /// <summary>
    /// Builds the sequence 0 to n-1 and shuffles it in place; with 4 symbols it might become 2, 0,
    /// 3, 1.
    /// </summary>
    void ShuffleIDs()
    {
        cityIDs = Memory.NewArray<int>(citySymbolSprites.Length);
        for (int i = 0; i < cityIDs.Length; i++)
        {
            cityIDs[i] = i;
        }
        cityIDs.Shuffle();
    }

    public void GenerateCityName(City city)
    {
        // The name key is the symbol prefix followed by the one-based city id, so id 0 gives the
        // prefix plus "1".
        var keyString = citySymbolNameKey + (city.cityID + 1).ToString();
        city.SetCityName(keyString, GetAreaNameKey(city, keyString));
    }

    /// <summary>
    /// Returns an area name key and records it. Candidates are area keys whose text contains the
    /// upper-cased name of a nearby word (word list) or of a nearby tile type or flag (tile list).
    /// Names already used under this city name key are removed. Unless useUsed is set, keys used by
    /// any city are removed too, and if nothing is left the method calls itself with useUsed true
    /// to allow them. With no candidate at all, it picks a random default-area key and does not
    /// record it.
    /// </summary>
    public string GetAreaNameKey(City city, string cityNameKey, bool useUsed = false)
    {
        var wordcityNameList = ListPool<string>.Instance.Borrow();
        var tilecityNameList = ListPool<string>.Instance.Borrow();
        var refinedNameList = ListPool<string>.Instance.Borrow();
        var cityAreaName = string.Empty;
        var recycledName = false;
        //'If near a word, name the city accordingly.
        for (var i = 0; i < cityNameableWords.Length || i < cityNameableTileTypes.Length || i < cityNameableTileFlags.Length; i++)
        {
            if (i < cityNameableWords.Length && city.IsCloseTo(cityNameableWords[i]))
            {
                refinedNameList = RefineSearch(cityNameableWords[i].ToString().ToUpper(), allCityAreaNameKeys);
                for (int x = 0; x < refinedNameList.Count; x++)
                {
                    wordcityNameList.Add(refinedNameList[x]);
                }
            }

            if (i < cityNameableTileTypes.Length && city.IsCloseTo(cityNameableTileTypes[i]))
            {
                refinedNameList = RefineSearch(cityNameableTileTypes[i].ToString().ToUpper(), allCityAreaNameKeys);
                for (int x = 0; x < refinedNameList.Count; x++)
                {
                    tilecityNameList.Add(refinedNameList[x]);
                }
            }

            if (i < cityNameableTileFlags.Length && city.IsCloseTo(cityNameableTileFlags[i]))
            {
                refinedNameList = RefineSearch(cityNameableTileFlags[i].ToString().ToUpper(), allCityAreaNameKeys);
                for (int x = 0; x < refinedNameList.Count; x++)
                {
                    tilecityNameList.Add(refinedNameList[x]);
                }
            }
        }

        // Removes one occurrence of each name already used under this key, trying the word list
        // first.
        if (UsedCityNames.ContainsKey(cityNameKey))
        {
            List<string> used = UsedCityNames[cityNameKey];
            for (int i = 0; i < used.Count; i++)
            {
                var name = used[i];
                if (wordcityNameList.Contains(name))
                {
                    wordcityNameList.Remove(name);
                }
                else if (tilecityNameList.Contains(name))
                {
                    tilecityNameList.Remove(name);
                }
            }
        }

        // Backward loops keep the remaining indices valid while entries are removed.
        if (!useUsed)
        {
            if (wordcityNameList.Count != 0)
            {
                for (int i = wordcityNameList.Count - 1; i >= 0; i--)
                {
                    if (usedCityAreaNameKeys.Contains(wordcityNameList[i]))
                    {
                        wordcityNameList.RemoveAt(i);
                    }
                }
            }

            if (tilecityNameList.Count != 0)
            {
                for (int i = tilecityNameList.Count - 1; i >= 0; i--)
                {
                    if (usedCityAreaNameKeys.Contains(tilecityNameList[i]))
                    {
                        tilecityNameList.RemoveAt(i);
                    }
                }
            }

            // The second pass with useUsed true skips the global filter and records its own pick,
            // so this call only returns that result.
            if (wordcityNameList.Count == 0 && tilecityNameList.Count == 0)
            {
                cityAreaName = GetAreaNameKey(city, cityNameKey, true);
                recycledName = true;
            }
        }

        // Computed after filtering; on the recycled path both lists are empty here, so the outer
        // call records nothing.
        bool materialized = wordcityNameList.Count > 0 || tilecityNameList.Count > 0;

        if (!recycledName)
        {
            if (!materialized)
            {
                refinedNameList = RefineSearch(cityAreaDefaultKey, allCityAreaNameKeys);
                for (int x = 0; x < refinedNameList.Count; x++)
                {
                    wordcityNameList.Add(refinedNameList[x]);
                }

                cityAreaName = wordcityNameList[UnityEngine.Random.Range(0, wordcityNameList.Count)];
            }
            else
            {
                // One draw over both lists combined gives each candidate an equal chance; with 2
                // word names and 3 tile names, a draw of 3 selects the tile name at index 1.
                var randomTempNameList = UnityEngine.Random.Range(0, wordcityNameList.Count + tilecityNameList.Count);
                if (randomTempNameList < wordcityNameList.Count)
                {
                    cityAreaName = wordcityNameList[randomTempNameList];
                }
                else
                {
                    cityAreaName = tilecityNameList[randomTempNameList - wordcityNameList.Count];
                }
            }

            // The per-key entry is created even for default names, so the lookup below always
            // finds it when a name is recorded.
            if (!UsedCityNames.ContainsKey(cityNameKey))
            {
                List<string> used = Memory.New<List<string>>();
                UsedCityNames.Add(cityNameKey, used);
            }

        }

        // Only names drawn from nearby features are recorded; default names can repeat freely.
        if (materialized)
        {
            usedCityAreaNameKeys.Add(cityAreaName);
            UsedCityNames[cityNameKey].Add(cityAreaName);
        }

        ListPool<string>.Instance.Release(wordcityNameList);
        ListPool<string>.Instance.Release(tilecityNameList);
        ListPool<string>.Instance.Release(refinedNameList);

        return cityAreaName;
    }

    /// <summary>
    /// Case-sensitive substring filter that returns a new list; for example, DESERT matches every
    /// key that contains DESERT.
    /// </summary>
    private List<string> RefineSearch(string searchTerm, List<string> searchList)
    {
        var returnList = Memory.New<List<string>>();
        for (int i = 0; i < searchList.Count; i++)
        {
            if (searchList[i].Contains(searchTerm))
            {
                returnList.Add(searchList[i]);
            }
        }
        return returnList;
    }

    public void SetLatestBuilderCity(City city) { LatestBuilderCity = city; }
    public void ClearLatestBuilderCity() { LatestBuilderCity = null; }
}
