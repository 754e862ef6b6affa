/*
 * Tracks a city's progress in six expertise areas and turns it into up to maxExpertises expertise
 * buildings. Storage, war, trade and alliance events, plus calls to OnConstructionComplete, feed
 * AddProgress, which passes amounts to each type's Expertise. An Expertise climbs levels only up
 * to its CurrentMaxLevel. Reaching level 1 while a building slot is free counts an acquisition and
 * raises onRequirementMet. Spawning a building through AddData opens further levels: each finished
 * building tier raises that type's level limit and fills the first or second acquired slot. New
 * cities need Initialize after Awake, while loaded cities need OnDeserialized, which rebuilds
 * their buildings from saved ExpertiseData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ProtoBuf;
using Events;

[DisallowMultipleComponent]
[RequireComponent(typeof(City))]
[ProtoContract(AsReferenceDefault = true)]
public class CityExpertise : MonoBehaviour
{
    [ProtoMember(1)]
    public ExpertiseType firstAcquiredExpertise;

    [ProtoMember(2)]
    public ExpertiseType secondAcquiredExpertise;

    [ProtoMember(3, AsReference = true)]
    List<ExpertiseData> data; // Contains data for each projected building

    /// <summary>
    /// This count goes up in ReachedExpertiseRequirement when a type first reaches level 1 while a
    /// slot is free. HasAcquiredBothExpertise tests it for 2 or more.
    /// </summary>
    [ProtoMember(4)]
    int acquiredExpertises;

    [ProtoMember(5)]
    ProtoWrap.Dictionary<ExpertiseType, Expertise> expertises = Memory.New<ProtoWrap.Dictionary<ExpertiseType, Expertise>>();

    public Events.Event<ExpertiseType> onRequirementMet;

    City city;
    /// <summary>
    /// Invoking this removes the alliance handler added in ListenToEvents, and OnDestroy does so.
    /// </summary>
    EventManager.Disposer disposeOnAllianceStarted;

    /// <summary>
    /// Counts spawned buildings, not acquired types: with maxExpertises 2, a slot is free while
    /// data holds 0 or 1 entries.
    /// </summary>
    public bool HasFreeExpertiseSlot { get { return data.Count < Values.expertise.maxExpertises; } }
    public bool HasAcquiredExpertise { get { return acquiredExpertises > 0; } }
    public bool HasAcquiredBothExpertise { get { return acquiredExpertises >= 2; } }

    private void Awake()
    {
        // Awake creates the event and list, so Initialize, OnDeserialized and OnDestroy find them
        // set.
        onRequirementMet = Memory.New<Events.Event<ExpertiseType>>();
        data = Memory.New<List<ExpertiseData>>();
    }

    /// <summary>
    /// city must be assigned before ListenToEvents, which reads its storage.
    /// </summary>
    public void Initialize()
    {
        city = GetComponent<City>();
        firstAcquiredExpertise = ExpertiseType.None;
        secondAcquiredExpertise = ExpertiseType.None;

        var ExpertiseValues = Values.expertise;

        expertises.Add(ExpertiseType.Granary, new Expertise(ExpertiseValues.granaryLevelTiers, ExpertiseType.Granary));
        expertises.Add(ExpertiseType.Mining, new Expertise(ExpertiseValues.miningLevelTiers, ExpertiseType.Mining));
        expertises.Add(ExpertiseType.Diplomacy, new Expertise(ExpertiseValues.diplomacyLevelTiers, ExpertiseType.Diplomacy));
        expertises.Add(ExpertiseType.Warfare, new Expertise(ExpertiseValues.warfareLevelTiers, ExpertiseType.Warfare));
        expertises.Add(ExpertiseType.Trading, new Expertise(ExpertiseValues.tradeLevelTiers, ExpertiseType.Trading));
        expertises.Add(ExpertiseType.Construction, new Expertise(ExpertiseValues.constructionLevelTiers, ExpertiseType.Construction));

        ListenToEvents();
    }

    /// <summary>
    /// Index 0 maps to the first acquired slot and 1 to the second; any other index, or a slot
    /// still None, which Initialize gives no entry, returns null.
    /// </summary>
    public Expertise GetExpertiseByIndex(int index)
    {
        if (index == 0 && expertises.ContainsKey(firstAcquiredExpertise))
        {
            return expertises[firstAcquiredExpertise];
        }
        else if (index == 1 && expertises.ContainsKey(secondAcquiredExpertise))
        {
            return expertises[secondAcquiredExpertise];
        }

        return null;
    }

    /// <summary>
    /// If both expertises are at the same level, the first acquired one is returned. Without any
    /// acquired expertise, or before a building tier has filled the first slot, the result is null.
    /// </summary>
    public Expertise GetHighestLevelExpertise()
    {
        Expertise firstExpertise = HasAcquiredExpertise ? GetExpertiseByIndex(0) : null;
        // acquiredExpertises can count a second type while secondAcquiredExpertise is still None,
        // because the slot is only filled once that type's building finishes a tier, so both
        // conditions are checked before index 1 is read.
        if (!HasAcquiredBothExpertise || secondAcquiredExpertise == ExpertiseType.None)
        {
            return firstExpertise;
        }

        var secondExpertise = GetExpertiseByIndex(1);


        if (firstExpertise.Level >= secondExpertise.Level)
        {
            return firstExpertise;
        }
        else
        {
            return secondExpertise;
        }
    }

    /// <summary>
    /// Starts as a no-op, so invoking it never meets null. ListenToEvents adds
    /// ReachedExpertiseRequirement, and Expertise.AddProgress invokes it when a type reaches level
    /// 1.
    /// </summary>
    Action<ExpertiseType> callbackReachedRequirement = (_) => { };

    /// <summary>
    /// Used for loaded cities: city is looked up again and the listeners are re-attached before
    /// each ExpertiseData rebuilds its building, which needs city.
    /// </summary>
    public void OnDeserialized()
    {
        city = GetComponent<City>();
        ListenToEvents();
        foreach (var expertiseData in data)
        {
            expertiseData.OnDeserialized(this);
        }
    }

    /// <summary>
    /// Needs city to be set; OnDestroy undoes each of these subscriptions.
    /// </summary>
    void ListenToEvents()
    {
        city.cProps.storage.OnFoodGained += OnFoodGained;
        city.cProps.storage.OnMiningMaterialAmountChanged += OnMiningMaterialGained;
        War.OnWarEnded += OnWarEnded;
        Sylatro.Actions.TradeRouteCompleted.OnTradeCompleted += OnTradeCompleted;
        // Alliance progress arrives through the general event bus, filtered to events for this
        // city.
        disposeOnAllianceStarted = EventManager.Subscribe<GameEvents.CityEvent>(e => {
            if (e.IsAllianceStarted && e.city == city)
            {
                AddProgress(ExpertiseType.Diplomacy, 1);
            }
        });
        callbackReachedRequirement += ReachedExpertiseRequirement;
    }

    void OnDestroy()
    {
        // city is only assigned by Initialize or OnDeserialized, so the storage handlers are
        // removed only when it exists.
        if (city)
        {
            city.cProps.storage.OnFoodGained -= OnFoodGained;
            city.cProps.storage.OnMiningMaterialAmountChanged -= OnMiningMaterialGained;
        }

        War.OnWarEnded -= OnWarEnded;
        Sylatro.Actions.TradeRouteCompleted.OnTradeCompleted -= OnTradeCompleted;
        if (disposeOnAllianceStarted != null)
        {
            disposeOnAllianceStarted();
        }
        callbackReachedRequirement -= ReachedExpertiseRequirement;
        // Detaches the tier listeners added in SpawnExpertiseBuilding or
        // ExpertiseData.OnDeserialized.
        if (data != null)
        {
            foreach (var item in data)
            {
                if (item.building)
                {
                    item.building.onTierFinished -= OnBuildingTierFinished;
                }
            }
        }
        onRequirementMet.RemoveAllListeners();
    }

    /// <summary>
    /// Refreshes the stored project for the matching building's entry; a building without an entry
    /// is ignored.
    /// </summary>
    public void UpdateData(ExpertiseBuilding building)
    {
        ExpertiseData b = data.Find(item => item.building == building);
        if (b != null)
        {
            b.project = building.BuildingProject;
        }
    }

    void OnMiningMaterialGained(float amount)
    {
        // Fractional amounts are truncated, so a gain of 0.9 adds nothing.
        AddProgress(ExpertiseType.Mining, (int)amount);
    }

    void OnFoodGained(float amount)
    {
        AddProgress(ExpertiseType.Granary, (int)amount);
    }

    void OnWarEnded(War.Instance instance)
    {
        // A war counts once when this city took part as either attacker or defender.
        if (instance.attackCity == city || instance.defendCity == city)
        {
            AddProgress(ExpertiseType.Warfare, 1);
        }
    }

    void OnAllianceCreated(City city1, City city2)
    {
        if (city1 == city || city2 == city)
        {
            AddProgress(ExpertiseType.Diplomacy, 1);
        }
    }

    void OnTradeCompleted(TradeDeal tradeDeal)
    {
        if (tradeDeal.tradeCityA == city || tradeDeal.tradeCityB == city)
        {
            AddProgress(ExpertiseType.Trading, 1);
        }
    }

    /// <summary>
    /// The first tier finished by any building sets the first slot, and a later one of a different
    /// type sets the second. The same type again only raises its limit. Each call also triggers an
    /// Esteem reveal on the city's traits.
    /// </summary>
    void OnBuildingTierFinished(ExpertiseType expertise)
    {
        city.cProps.cityTraits.TriggerReveal(Need.Esteem);
        expertises[expertise].IncreaseLevelLimit();
        if (firstAcquiredExpertise == ExpertiseType.None)
        {
            firstAcquiredExpertise = expertise;
        }
        else if (secondAcquiredExpertise == ExpertiseType.None && firstAcquiredExpertise != expertise)
        {
            secondAcquiredExpertise = expertise;
        }
    }

    /// <summary>
    /// Progress counts for a type only if it already has a building or a building slot is free, so
    /// once the limit of buildings exists, other types stop advancing.
    /// </summary>
    void AddProgress(ExpertiseType expertise, int amount)
    {
        // Double progress if all follower slots are filled.
        if (city.followers.Count == 6 && TechBonus.GetBonus(TechTree.TechBonusID.ExpertiseIncreaseFullCity) > 0)
        {
            // With six followers and the bonus active, 5 food adds 10.
            amount *= 2;
        }

        if (expertises.ContainsKey(expertise))
        {
            if (HasFreeExpertiseSlot || GetExpertiseBuilding(expertise) != null)
            {
                expertises[expertise].AddProgress(callbackReachedRequirement, amount, this);
            }
        }

        // This check runs after every call, so while a type stays at full level each further gain
        // raises the max-level events again. Expertise.AddProgress raises the same events on the
        // call that reaches full level.
        if (expertises[expertise].IsFullLevel)
        {
            EventManager.Invoke(GameEvents.CityEvent.OnExpertiseMaxLevel(city));
            TaskData.Instance.IsFirstMaxLevelOfExpertiseType(expertise);
            if (HasCompletedBoth())
            {
                EventManager.Invoke(GameEvents.CityEvent.OnTwoExpertiseMaxLevel(city));
            }
        }
    }

    void ReachedExpertiseRequirement(ExpertiseType expertiseType)
    {
        // Counts an acquisition only while a building slot is free, then notifies onRequirementMet
        // listeners.
        if (HasFreeExpertiseSlot)
        {
            acquiredExpertises++;
            onRequirementMet.Invoke(expertiseType);
        }
    }

    public bool HasCompletedBoth()
    {
        // False while either slot is still None, since None has no Expertise entry.
        if (!expertises.ContainsKey(firstAcquiredExpertise))
        {
            return false;
        }
        if (!expertises.ContainsKey(secondAcquiredExpertise))
        {
            return false;
        }

        return (expertises[firstAcquiredExpertise].IsFullLevel && expertises[secondAcquiredExpertise].IsFullLevel);
    }

    public void OnConstructionComplete(int value = 1)
    {
        AddProgress(ExpertiseType.Construction, value);
    }

    public int GetLevel(ExpertiseType type)
    {
        // A type without an entry, such as None, reports level 0.
        if (!expertises.ContainsKey(type))
        {
            return 0;
        }

        return expertises[type].Level;
    }

    /// <summary>
    /// Total progress divided by the next level's goal, or by the current goal at full level.
    /// </summary>
    public float GetExpertiseLevelRatio(ExpertiseType expertise)
    {
        return expertises[expertise].LevelProgressRatio;
    }

    /// <summary>
    /// Will return the expertise building if one has been made.
    /// Otherwise, will be null;
    /// </summary>
    public ExpertiseBuilding GetExpertiseBuilding(ExpertiseType type)
    {
        ExpertiseData data = this.data.Find(b => b.expertiseType == type);
        if (data != null)
        {
            return data.building;
        }
        return null;
    }

    /// <summary>
    /// Will add the compatible expertise levels to supplied expertises.
    /// </summary>
    public void QualifiedForNextBuildTier(List<ExpertiseType> qualified)
    {
        if (HasAcquiredExpertise)
        {
            // CHECK FOR UPGRADE
            if (data.Count > 0)
            {
                foreach (var expertise in data)
                {
                    // An upgrade is offered when the level is one above the building's tier and
                    // the tier is below 3, so a tier 1 building qualifies at level 2 but not at
                    // level 1.
                    if (expertises[expertise.expertiseType].Level == expertise.building.CurrentTier + 1 && expertise.building.CurrentTier < 3)
                    {
                        qualified.Add(expertise.expertiseType);
                    }
                }
            }

            // Don't look for new expertise if we already have two expertises.
            if (data.Count >= Values.expertise.maxExpertises)
            {
                return;
            }
            // CHECK FOR NEW EXPERTISE
            using (var e = expertises.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    KeyValuePair<ExpertiseType, Expertise> kvp = e.Current;
                    // A new building is offered only for a type at exactly level 1 that has no
                    // building yet.
                    if (kvp.Value.Level == 1 && !data.Exists(b => b.expertiseType == kvp.Key))
                    {
                        qualified.Add(kvp.Key);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns a building with the specified expertise type.
    /// </summary>
    public ExpertiseData AddData(ExpertiseType type, Tile centerTile)
    {
        // Returns null when the type is still at level 0 or no prefab matches, and no entry is
        // added then.
        ExpertiseBuilding spawnedBuilding = SpawnExpertiseBuilding(type, centerTile);
        if (spawnedBuilding == null)
        {
            return null;
        }

        ExpertiseData data = new ExpertiseData { expertiseType = type, centerTile = centerTile, building = spawnedBuilding, project = spawnedBuilding.BuildingProject };
        this.data.Add(data);
        return data;
    }

    public IEnumerable<Expertise> GetExpertises()
    {
        return expertises.Values;
    }

    ExpertiseBuilding SpawnExpertiseBuilding(ExpertiseType type, Tile centerTile)
    {
        // Return nothing when the expertise hasn't leveled up.
        if (expertises[type].Level == 0)
        {
            return null;
        }

        // Takes the first prefab whose type matches.
        ExpertiseBuilding buildingPrefab = Values.expertise.buildingPrefabs.FirstOrDefault(b => b.expertiseType == type);
        if (!buildingPrefab)
        {
            Debug.LogError("Couldn't find expertise building prefab with expertise type: " + type);
            return null;
        }

        // Height is the lowest edge vertex within 4 units of the centre, taken from tiles in a
        // radius-3 circle; the building is placed 0.5 above it.
        float height = IslandGetters.FilledCircle(centerTile.island, centerTile, 3).
            SelectMany(TileExtensions.Edges).
            Where(v => Vector3.Distance(v, centerTile.point) <= 4).Select(v => v.y).Min();
        Vector3 point = new Vector3(centerTile.point.x, height + 0.5f, centerTile.point.z);
        ExpertiseBuilding expertiseBuilding = Instantiate(buildingPrefab, point, Quaternion.identity, city.transform);
        expertiseBuilding.Initialize(centerTile, city);
        expertiseBuilding.CreateProject();
        // This subscription is what lets finished tiers raise the level limit and fill the
        // acquired slots.
        expertiseBuilding.onTierFinished += OnBuildingTierFinished;
        return expertiseBuilding;
    }

    public List<Expertise> GetListOfExpertises()
    {
        return expertises.Values.ToList();
    }

    public Expertise GetExpertise(ExpertiseType type)
    {
        return expertises[type];
    }

    void ResetProgressToZero(ExpertiseType expertise)
    {
        expertises[expertise].ResetProgressFull();
    }

    /// <summary>
    /// Saved record of one spawned building. The building itself is not a saved member and is
    /// recreated in OnDeserialized from the type, tile, project and saved tier.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class ExpertiseData
    {
        [ProtoMember(1)]
        public ExpertiseType expertiseType;

        [ProtoMember(2)]
        public Tile centerTile;

        [ProtoMember(3)]
        public BuildingProject project;

        public ExpertiseBuilding building;

        [ProtoMember(4)]
        int save_tier;

        /// <summary>
        /// Copies the live tier into save_tier just before saving, since building is not
        /// serialized.
        /// </summary>
        [ProtoBeforeSerialization]
        void OnSerialize()
        {
            save_tier = building.CurrentTier;
        }

        public void OnDeserialized(CityExpertise cityExpertise)
        {
            ExpertiseBuilding buildingPrefab = Values.expertise.buildingPrefabs.FirstOrDefault(b => b.expertiseType == expertiseType);

            float height = IslandGetters
                .FilledCircle(centerTile.island, centerTile, 3)
                .SelectMany(TileExtensions.Edges)
                .Where(v => Vector3.Distance(v, centerTile.point) <= 4).Select(v => v.y).Min();
            Vector3 point = new Vector3(centerTile.point.x, height + 0.5f, centerTile.point.z);
            building = Instantiate(buildingPrefab, point, Quaternion.identity, cityExpertise.city.transform);
            building.Initialize(centerTile, cityExpertise.city);
            // An incomplete project has its costs cleared before being attached, but only while
            // the expertise's progress ratio is below 1.
            if (project != null && cityExpertise.GetExpertiseLevelRatio(expertiseType) < 1 && !project.IsComplete)
            {
                project.ClearAllCosts();
            }
            building.SetProject(project, addCost: false);
            building.onTierFinished += cityExpertise.OnBuildingTierFinished;
            if (project != null && project.constructionSite)
            {
                project.constructionSite.OnDeserialized();
            }
            // The tier is set last, after the project and the tier listener are attached.
            building.SetTier(save_tier);
        }
    }
}

/// <summary>
/// Holds one type's level and progress against its goal array, where the last index is MaxLevel.
/// CurrentMaxLevel starts at 1 and caps how far AddProgress can climb.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Expertise
{
    [ProtoMember(1)]
    public ExpertiseType Type { get; private set; }

    [ProtoMember(2)]
    public int Level { get; private set; }

    [ProtoMember(3, IsPacked = true)]
    int[] levelGoals;

    /// <summary>
    /// Progress within the current level. AddProgress resets it to 0 on each level gained except
    /// the last, where it stays equal to the final goal.
    /// </summary>
    [ProtoMember(4)]
    int progress;

    [ProtoMember(6)]
    public int CurrentMaxLevel { get; private set; }

    public int MaxLevel => levelGoals.Length - 1;

    /// <summary>
    /// Static, so it fires for level gains in every city. It starts as a no-op and is never null.
    /// </summary>
    public static Action<ExpertiseType> OnExpertiseLevelGained = (_) => { };

    public bool IsFullLevel => Level == levelGoals.Length - 1;
    public int LevelProgressRaw => Level > 0 ? progress - levelGoals[Level] : progress;
    public int LevelProgressTotal => progress;
    /// <summary>
    /// At full level, progress equals the last goal, so the ratio is 1.
    /// </summary>
    public float LevelProgressRatio => (float)progress / (IsFullLevel ? levelGoals[Level] : levelGoals[Level + 1]);

    public int NextLevelGoal
    {
        get
        {
            if (Level + 1 < levelGoals.Length)
            {
                return levelGoals[Level + 1];
            }
            else
            {
                return levelGoals[levelGoals.Length - 1];
            }
        }
    }

    public float PercentUntilNextLevel
    {
        get
        {
            if (Level == MaxLevel)
            {
                return 1;
            }

            int prog = progress;
            if (Level > 0)
            {
                prog = progress - levelGoals[Level];
            }

            if (Level > levelGoals.Length)
            {
                return 1;
            }

            return (float)prog / (float)CurrentLevelSpan;
        }
    }

    public float PercentUntilFullLevel
    {
        get
        {
            return levelGoals.FindLast().Select(goal =>
            {
                return (float)progress / goal;
            }).FromMaybe(0);
        }
    }

    /// <summary>
    /// Returns the level span used for PercentUntilNextLevel.
    /// </summary>
    public int CurrentLevelSpan => Level < levelGoals.Length - 1 ? levelGoals[Level + 1] - levelGoals[Level] : 0;

    public Expertise() { }
    public Expertise(int[] levelGoals, ExpertiseType type)
    {
        this.levelGoals = levelGoals;
        Type = type;
        CurrentMaxLevel = 1;
    }

    public void AddProgress(Action<ExpertiseType> onReached, int amount, CityExpertise cityEx)
    {
        // A type stops at level 1 until a building tier calls IncreaseLevelLimit.
        if (Level >= CurrentMaxLevel)
        {
            return;
        }

        // Amounts past the goal are dropped. With goals {0,10,30}, progress 8 at level 0 plus 5
        // gives level 1 and progress 0, and the extra 3 is lost.
        if (progress + amount >= levelGoals[Level + 1])
        {
            progress = levelGoals[Level + 1];
            if (levelGoals.Length > Level)
            {
                Level++;
                if (IsFullLevel == false)
                {
                    progress = 0;
                }
                else
                {
                    EventManager.Invoke(GameEvents.CityEvent.OnExpertiseMaxLevel(cityEx.GetComponent<City>()));
                    TaskData.Instance.IsFirstMaxLevelOfExpertiseType(Type);
                    if (cityEx.HasCompletedBoth() == true)
                    {
                        EventManager.Invoke(GameEvents.CityEvent.OnTwoExpertiseMaxLevel(cityEx.GetComponent<City>()));
                    }
                    Map.current.maxLevelExpertises.Add(Type);
                }
                // These current-map sets feed HasGottenAllExpertises and MaxLevelExpertiseCount.
                Map.current.expertisesGotten.Add(Type);
                OnExpertiseLevelGained(Type);
                // Only the step to level 1 calls onReached, which CityExpertise uses to count
                // acquisitions.
                if (Level == 1)
                {
                    onReached(Type);
                }
            }
        }
        else
        {
            progress += amount;
        }
    }

    /// <summary>
    /// The limit steps 1, 2, 3, then 5, skipping 4. A raise past MaxLevel is ignored, so with five
    /// goals (MaxLevel 4) the limit stays at 3.
    /// </summary>
    public void IncreaseLevelLimit()
    {
        int newLimit = 0;
        if (CurrentMaxLevel == 3)
        {
            newLimit = CurrentMaxLevel + 2;
        }
        else
        {
            newLimit = CurrentMaxLevel + 1;
        }

        if (newLimit > MaxLevel)
        {
            return;
        }

        CurrentMaxLevel = newLimit;
    }

    public void ResetLevelProgress()
    {
        progress = levelGoals[Level];
    }

    public void ResetProgressFull()
    {
        progress = 0;
        Level = 0;
    }

    public static bool HasGottenAllExpertises()
    {
        // True once every type except None has gained at least one level on the current map.
        foreach (var type in Enum<ExpertiseType>.Values)
        {
            if (type == ExpertiseType.None)
            {
                continue;
            }
            if (!Map.current.expertisesGotten.Contains(type))
            {
                return false;
            }
        }
        return true;
    }

    public static int MaxLevelExpertiseCount()
    {
        return Map.current.maxLevelExpertises.Count;
    }
}
