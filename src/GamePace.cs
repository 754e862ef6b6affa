/*
 * Tracks how far a session has progressed and moves the pace from Early to Mid to Late. Once the
 * world loads or deserializes, event subscriptions count built cities, the smallest city count on
 * any island and unlocked techs. Each setter then re-checks the pace thresholds. As a time system,
 * it also keeps three cycle counters: period updates reset a counter to -1 whenever its condition
 * fails, and cycle updates advance all three. IsGitingGood reports whether any counter has reached
 * its FortuneValues threshold, and the ProtoMember fields carry the counts and the pace through
 * saves.
 */
using System;
using ProtoBuf;

[ProtoContract]
public class GamePace : GameTimeSystem, ICycleUpdate, IPeriodUpdate
{
    [Serializable]
    public class GamePaceRequirements
    {
        public int numCitiesToBuild;
        public int citiesPerIsland;
        public int learningsToUnlock;
    }

    /// <summary>
    /// CheckRequirements moves this one enum step forward per call with += 1.
    /// </summary>
    [ProtoMember(4)]
    public GamePacing CurrentGamePace { get; set; }

    /// <summary>
    /// To leave Early, either the built-city total or the learnings count must reach its threshold.
    /// </summary>
    [UnityEngine.SerializeField]
    private GamePaceRequirements _midGameRequirements;

    /// <summary>
    /// To leave Mid, either the smallest per-island city count or the learnings count must reach
    /// its threshold.
    /// </summary>
    [UnityEngine.SerializeField]
    private GamePaceRequirements _lateGameRequirements;

    [ProtoMember(1)]
    private int _numCitiesBuilt;
    public int NumCitiesBuilt
    {
        get { return _numCitiesBuilt; }
        // Every assignment re-runs CheckRequirements, so any count change can advance the pace
        // immediately.
        set
        {
            _numCitiesBuilt = value;
            CheckRequirements();
        }
    }

    [ProtoMember(2)]
    private int _leastCityCountPerIsland;
    public int LeastCityCountPerIsland
    {
        get { return _leastCityCountPerIsland; }
        set
        {
            _leastCityCountPerIsland = value;
            CheckRequirements();
        }
    }

    [ProtoMember(3)]
    private int _learningsUnlocked;
    public int LearningsUnlocked
    {
        get { return _learningsUnlocked; }
        set
        {
            _learningsUnlocked = value;
            CheckRequirements();
        }
    }

    [ProtoMember(5)]
    private int _cityCountCycles;

    [ProtoMember(6)]
    private int _cityFaithCycles;

    [ProtoMember(7)]
    private int _foodStorageCycles;

    private void Start()
    {
        // Both a fresh world and a loaded save route to WorldReady. WorldReady unsubscribes from
        // both events at its end, so the subscriptions are made only once.
        Map.current.OnWorldFinishedLoading += WorldReady;
        Map.current.OnWorldDeserializesationFinished += WorldReady;
    }

    private void WorldReady()
    {
        EventManager.Subscribe<GameEvents.CityEvent>(e =>
        {
            if (e.IsBuilt)
            {
                NumCitiesBuilt++;
            }
        }).AddTo(this);

        EventManager.Subscribe<GameEvents.CityEvent>(e =>
        {
            if (e.IsBuilt)
            {
                // The built city's island gets one extra in its tally, and the minimum is taken
                // over all islands, including empty ones. For example, islands holding 2, 0 and 3
                // cities, with the new city on the second, give 1. With no islands, the value
                // stays Int32.MaxValue.
                int lowestCount = Int32.MaxValue;
                foreach (Island island in Map.current.world.islands)
                {
                    int count = island.cities.Count;
                    if (e.city.island == island) { count++; }

                    if (count < lowestCount)
                    {
                        lowestCount = count;
                    }
                }

                LeastCityCountPerIsland = lowestCount;
            }
        }).AddTo(this);

        EventManager.Subscribe<GameEvents.TechTreeEvent>(e =>
        {
            if (e.unlockedTech != null)
            {
                LearningsUnlocked++;
            }
        }).AddTo(this);

        Map.current.OnWorldFinishedLoading -= WorldReady;
        Map.current.OnWorldDeserializesationFinished -= WorldReady;
    }

    private void CheckRequirements()
    {
        // Late is the final pace, so no further checks are needed.
        if (CurrentGamePace == GamePacing.Late) { return; }

        if (CurrentGamePace == GamePacing.Early)
        {
            // After a match the method returns, so moving from Mid to Late needs a later call,
            // even if the late thresholds are already met.
            if (_numCitiesBuilt >= _midGameRequirements.numCitiesToBuild || _learningsUnlocked >= _midGameRequirements.learningsToUnlock)
            {
                CurrentGamePace += 1;
                Statistics.GetInstance().Data.gamePace = GamePacing.Mid;
                return;
            }
        }

        if (CurrentGamePace == GamePacing.Mid)
        {
            if (LeastCityCountPerIsland >= _lateGameRequirements.citiesPerIsland || _learningsUnlocked >= _lateGameRequirements.learningsToUnlock)
            {
                CurrentGamePace += 1;
                Statistics.GetInstance().Data.gamePace = GamePacing.Late;
                return;
            }
        }
    }

    public void PeriodUpdate()
    {
        var map = Map.current;
        var fortuneValues = Values.Fortune;

        if (map.cities.Count < fortuneValues.numCitiesCityRequirement)
        {
            // Setting -1 means the next CycleUpdate brings the counter to 0, which restarts the
            // count.
            _cityCountCycles = -1;
        }

        int citiesWithFaith = 0;
        bool storageOverflow = false;
        foreach (var city in map.cities)
        {
            // A fraction of 0.8 means a city needs at least 80% faith to count.
            if (city.cProps.faith.CityFaithPercentFraction >= 0.8f)
            {
                citiesWithFaith++;
            }

            // A single city with food above its satisfied level is enough to keep the food counter
            // going.
            if (city.cProps.storage.IsResourceAboveSatisfied(Resource.Food, false))
            {
                storageOverflow = true;
            }
        }

        if (citiesWithFaith < fortuneValues.numCitiesFaithRequirement)
        {
            _cityFaithCycles = -1;
        }

        if (!storageOverflow)
        {
            _foodStorageCycles = -1;
        }
    }

    public void CycleUpdate()
    {
        // Counters that were not reset keep growing. When one age is both a period and a cycle,
        // GameTime runs period updates first, so a counter reset at that age ends the cycle at 0.
        _cityCountCycles++;
        _cityFaithCycles++;
        _foodStorageCycles++;
    }

    /// <summary>
    /// With numCyclesCityRequirement 3, the city counter must survive three cycle updates after its
    /// last reset to -1, because it goes -1, 0, 1, 2, 3. Any one of the three counters is enough.
    /// </summary>
    public bool IsGitingGood()
    {
        var fortuneValues = Values.Fortune;
        return _cityCountCycles >= fortuneValues.numCyclesCityRequirement || _cityFaithCycles >= fortuneValues.numCyclesFaithRequirement || _foodStorageCycles >= fortuneValues.numCyclesFoodRequirement;
    }
}
