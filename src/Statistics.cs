/*
 * Tracks play statistics: counters and all-time records live in a serialized StatisticsData, and
 * per-category score arrays, sized in Awake from enum counts, feed those records. Event
 * subscriptions made in Start and the public methods raise the counts. After each score increment,
 * the method re-derives the matching record by scanning the whole array. Update accrues played and
 * faith minutes each frame, CycleUpdate counts cycles, and PeriodUpdate closes a half cycle every
 * fourth period. The arrays and half-cycle counters are saved through protobuf field numbers
 * alongside the data.
 */
using System;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class Statistics : GameTimeSystem, ICycleUpdate, IPeriodUpdate
{
    /// <summary>
    /// Cached by GetInstance and cleared in OnDestroy.
    /// </summary>
    private static Statistics _instance;
    public Map _map;
    public CommandmentManager _commandmentManager;

    /// <summary>
    /// These fields are not serialized by Unity; protobuf field numbers save them, and
    /// OverwriteList makes a load replace the array created in Awake rather than append to it.
    /// </summary>
    [NonSerialized]
    [Space]
    [ProtoMember(1)]
    public int followerBirths;
    [NonSerialized]
    [ProtoMember(2, IsPacked = true, OverwriteList = true)]
    public int[] _deaths;
    /// <summary>
    /// Deaths per cause for the current half cycle; PeriodUpdate zeroes it every fourth period.
    /// </summary>
    [NonSerialized]
    [ProtoMember(7, IsPacked = true, OverwriteList = true)]
    public int[] _deathsHalfCycle;
    [NonSerialized]
    [ProtoMember(8, IsPacked = true, OverwriteList = true)]
    public int[] _needPoints;
    [NonSerialized]
    [ProtoMember(9, IsPacked = true, OverwriteList = true)]
    public int[] _frustrationPoints;
    [NonSerialized]
    [ProtoMember(10, IsPacked = true, OverwriteList = true)]
    public int[] _techMinorPoints;
    [NonSerialized]
    [ProtoMember(11, OverwriteList = true)]
    public UInt32[] _allCollectedFood;
    [NonSerialized]
    [ProtoMember(3)]
    public int _cribBirths;
    [SerializeField]
    [ProtoMember(4)]
    private StatisticsData _data;
    /// <summary>
    /// Wars since the last half cycle closed; OnWar raises it and PeriodUpdate resets it.
    /// </summary>
    [ProtoMember(5)]
    private int _warsThisHalfCycle;
    /// <summary>
    /// Counts PeriodUpdate calls from 0 up to 4; reaching 4 closes a half cycle.
    /// </summary>
    [ProtoMember(6)]
    private int _periodCount;
    public const string TAG = "Statistics";

    public StatisticsData Data
    {
        get { return _data; }
    }

    /// <summary>
    /// Looks up the tagged Statistics component only when no instance is cached, such as after
    /// OnDestroy clears it.
    /// </summary>
    public static Statistics GetInstance()
    {
        if (!_instance)
        {
            _instance = Tag.GetComponent<Statistics>(TAG);
        }
        return _instance;
    }

    private void Awake()
    {
        int deathCauseCount = Enum.GetValues(typeof(CauseOfDeath)).Length - 1;
        _deaths = Memory.NewArray<int>(deathCauseCount);
        _deathsHalfCycle = Memory.NewArray<int>(deathCauseCount);
        // Two fewer slots than Need values, matching CalculateNeedPoints, which skips Need.Count
        // and Need.Unassigned.
        _needPoints = Memory.NewArray<int>(Enum.GetValues(typeof(Need)).Length - 2);
        _frustrationPoints = Memory.NewArray<int>(Enum.GetValues(typeof(Need)).Length - 2);
        _techMinorPoints = Memory.NewArray<int>(Enum.GetValues(typeof(AllTechMinors)).Length);
        _allCollectedFood = Memory.NewArray<uint>(Enum.GetValues(typeof(FoodCollectorType)).Length);
    }

    private void Start()
    {
        _commandmentManager.OnNewCommandment += OnNewCommandment;
        CityMonument.OnAnyMonumentCreated += OnAnyMonumentCreated;
        EventManager.Subscribe<GameEvents.CityEvent>(OnCityEvent);
        EventManager.Subscribe<GameEvents.FollowerEvent>(OnFollowerEvent);
        EventManager.Subscribe<GameEvents.TechTreeEvent>(OnTechUnlocked);
    }

    private void Update()
    {
        // Game time divided by 60 is added each frame. Faith minutes accrue only while the global
        // feeling is Love or Hate, so time under any other feeling counts toward neither.
        _data.minutesPlayed += GameTime.deltaTime / 60;

        if (GlobalFaith.instance.GetGlobalFaithFeeling() == GlobalFaithFeeling.Love)
        {
            _data.highFaithMinutes += GameTime.deltaTime / 60;
        }

        if (GlobalFaith.instance.GetGlobalFaithFeeling() == GlobalFaithFeeling.Hate)
        {
            _data.lowFaithMinutes += GameTime.deltaTime / 60;
        }
    }

    private void OnDestroy()
    {
        _commandmentManager.OnNewCommandment -= OnNewCommandment;
        CityMonument.OnAnyMonumentCreated -= OnAnyMonumentCreated;
        _instance = null;
    }

    /// <summary>
    /// Raises both the all-time war total and the half-cycle count that PeriodUpdate compares.
    /// </summary>
    public void OnWar()
    {
        _data.warCount++;
        _warsThisHalfCycle++;
    }

    private void OnNewCommandment<T>(T a)
    {
        _data.commandmentCount++;
    }

    private void OnAnyMonumentCreated<T>(T a)
    {
        _data.monumentCount++;
    }

    private void OnAnyCommandmentCondemned<T>(T a)
    {
        _data.condemnationCount++;
    }

    private void OnAnyFollowerRenamed<T>(T a)
    {
        _data.followerRenamedCount++;
    }

    private void OnAnyCityRenamed<T>(T a)
    {
        _data.cityRenamedCount++;
    }

    private void OnFollowerEvent(GameEvents.FollowerEvent e)
    {
        // Only the first matching flag counts, renaming first, so one event raises at most one
        // counter.
        if (e.IsRenamed)
        {
            _data.followerRenamedCount++;
        }
        else if (e.IsBorn)
        {
            _data.totalFollowerCount++;
        }
        else if (e.IsKilled)
        {
        }
    }

    private void OnCityEvent(GameEvents.CityEvent e)
    {
        if (e.IsBuilt)
        {
            _data.totalCityCount++;
        }
        else if (e.IsRazed)
        {
            // Stores the name of the most recently razed city.
            _data.lastCityName = e.city.CityName;
        }
        else if (e.IsRenamed)
        {
            _data.cityRenamedCount++;
        }
    }

    public void CycleUpdate()
    {
        _data.cycleCount++;
    }

    /// <summary>
    /// Each tracked need with a positive focus value gains a point, and each need with a negative
    /// value loses one; zero leaves it unchanged. For example, three calls with positive focus on
    /// one need bring its slot to 3, and if that beats mostCaredNeedPoints it becomes the
    /// most-cared need.
    /// </summary>
    public void CalculateNeedPoints(DoctrineManager.DoctrineNeedsFocus focus)
    {
        // needIndex counts only the needs actually tracked, so it stays within _needPoints.
        int needIndex = 0;
        foreach (object value in Enum.GetValues(typeof(Need)))
        {
            Need need = (Need)value;
            if (need != Need.Count && need != Need.Unassigned)
            {
                float valueByNeed = focus.GetValueByNeed(need);
                bool isPositive = valueByNeed > 0f;
                bool isNegative = valueByNeed < 0f;
                if (isPositive || isNegative)
                {
                    _needPoints[needIndex] += (isPositive ? 1 : -1);
                }
                needIndex++;
            }
        }
        // The records are all-time extremes: they change only on a strictly higher or lower score,
        // and slot i is stored as (Need)i.
        for (int i = 0; i < _needPoints.Length; i++)
        {
            if (_needPoints[i] > _data.mostCaredNeedPoints)
            {
                _data.mostCaredNeedPoints = _needPoints[i];
                _data.mostCaredNeedType = (Need)i;
            }
            if (_needPoints[i] < _data.leastCaredNeedPoints)
            {
                _data.leastCaredNeedPoints = _needPoints[i];
                _data.leastCaredNeedType = (Need)i;
            }
        }
    }

    public void CalculateFrustrationPoints(Need need)
    {
        // The need's enum value indexes the array directly. Ties never replace the record, so the
        // need that reached the high first keeps it.
        _frustrationPoints[(int)need]++;
        for (int i = 0; i < _frustrationPoints.Length; i++)
        {
            if (_frustrationPoints[i] > _data.highestFrustrationPoints)
            {
                _data.highestFrustrationPoints = _frustrationPoints[i];
                _data.highestFrustration = (Need)i;
            }
        }
    }

    /// <summary>
    /// Every fourth call closes a half cycle. Calls 1 to 3 only count; call 4 keeps the highest war
    /// count seen, finds the cause with the most deaths, zeroes those death counts and restarts the
    /// period and war counters.
    /// </summary>
    public void PeriodUpdate()
    {
        _periodCount++;
        if (_periodCount == 4)
        {
            _data.numWars1HalfCycle = Mathf.Max(_data.numWars1HalfCycle, _warsThisHalfCycle);
            CauseOfDeath cause = CauseOfDeath.Unassigned;
            int mostDeaths = 0;
            for (int i = 0; i < _deathsHalfCycle.Length; i++)
            {
                // Strictly greater, so on a tie the lowest cause index wins. With no deaths, cause
                // stays Unassigned and mostDeaths stays 0.
                if (_deathsHalfCycle[i] > mostDeaths)
                {
                    mostDeaths = _deathsHalfCycle[i];
                    cause = (CauseOfDeath)i;
                }
                _deathsHalfCycle[i] = 0;
            }
            // The record changes only on a strictly higher count, so a half cycle with no deaths
            // never writes it.
            if (mostDeaths > _data.numDeathsSameType1HalfCycle)
            {
                _data.numDeathsSameType1HalfCycle = mostDeaths;
                _data.deathCause1HalfCycle = cause;
            }
            _periodCount = 0;
            _warsThisHalfCycle = 0;
        }
    }

    public void OnTechUnlocked(GameEvents.TechTreeEvent techEvent)
    {
        // A null tech is ignored. Nine bonus kinds map to slots 0 to 8; any other bonus still
        // counts as an unlocked tech but adds no slot point.
        if (techEvent.unlockedTech != null)
        {
            TechTree.Tech unlockedTech = techEvent.unlockedTech;
            _data.numTechsUnlocked++;
            TechTree.TechBonusID bonus = unlockedTech.bonus;
            if (bonus == TechTree.TechBonusID.MetalYield)
            {
                _techMinorPoints[0]++;
            }
            else if (bonus == TechTree.TechBonusID.BerryYield)
            {
                _techMinorPoints[1]++;
            }
            else if (bonus == TechTree.TechBonusID.FoodCostFeedingAnimals)
            {
                _techMinorPoints[2]++;
            }
            else if (bonus == TechTree.TechBonusID.MetalCostHunting)
            {
                _techMinorPoints[3]++;
            }
            else if (bonus == TechTree.TechBonusID.StaminaCostWalking)
            {
                _techMinorPoints[4]++;
            }
            else if (bonus == TechTree.TechBonusID.FertilityIncrease)
            {
                _techMinorPoints[5]++;
            }
            else if (bonus == TechTree.TechBonusID.FaithIncrease)
            {
                _techMinorPoints[6]++;
            }
            else if (bonus == TechTree.TechBonusID.MetalCostFoundingCities)
            {
                _techMinorPoints[7]++;
            }
            else if (bonus == TechTree.TechBonusID.BuildSpeed)
            {
                _techMinorPoints[8]++;
            }
            // Slot i is recorded as (AllTechMinors)i, and only a strictly higher score replaces
            // the record.
            for (int i = 0; i < _techMinorPoints.Length; i++)
            {
                if (_techMinorPoints[i] > _data.highestMinorTechPoints)
                {
                    _data.highestMinorTechPoints = _techMinorPoints[i];
                    _data.mostFocusedTechMinor = (AllTechMinors)i;
                }
            }
        }
    }

    /// <summary>
    /// Adds to the collector type's running total, then records the type with the largest total so
    /// far; for example, totals of 40 and 55 make type 1 the record at 55 if 55 beats the previous
    /// high.
    /// </summary>
    public void OnFoodCollected(FoodCollectorType type, int amount)
    {
        _allCollectedFood[(int)type] += (UInt32)amount;
        for (int i = 0; i < _allCollectedFood.Length; i++)
        {
            if (_allCollectedFood[i] > _data.highestFoodCollectorAmount)
            {
                _data.highestFoodCollectorAmount = _allCollectedFood[i];
                _data.foodCollectorType = (FoodCollectorType)i;
            }
        }
    }
}
