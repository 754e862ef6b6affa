using System;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// A city's monument: once the city has been faithful long enough with resources in abundance it
/// can be erected, then raised through three tiers by paying the monument object's resource
/// requirements. While the city stays faithful, festivals come round, each lasting a while.
/// </summary>
[ProtoContract]
public class CityMonument : MonoBehaviour
{
    public static event Action<CityMonument> OnAnyMonumentCreated = a => { };

    public City city { get; private set; }

    [ProtoMember(1)]
    private bool isErected;
    public bool IsErected => isErected;

    [ProtoMember(2)]
    private MonumentType type;
    public MonumentType Type => type;

    [ProtoMember(3)]
    private MonumentTier tier;
    public MonumentTier Tier => tier;

    [ProtoMember(4)]
    private Tile _centerTile;
    public Tile centerTile => _centerTile;
    public ITarget target => _centerTile;

    /// <summary>
    /// The project for the next tier; null once fully built.
    /// </summary>
    [ProtoMember(5)]
    public BuildingProject buildingProject;

    [ProtoMember(6)]
    private int agesRequired;
    [ProtoMember(7)]
    private int faithfulAges;

    /// <summary>
    /// Ages counted towards the next festival, or through the running one.
    /// </summary>
    [ProtoMember(8)]
    private float festivalTimer;

    [ProtoMember(9)]
    private bool festivalSaved
    {
        get { return Festival.Value; }
        set { Festival.Value = value; }
    }

    public Reactive<bool> Festival { get; private set; } = new Reactive<bool>(false);

    public MonumentObject MonumentObject { get; private set; }

    public float GetFractionTimeUntilNextFestival => festivalTimer / Mathf.Max(1, Values.Monument.agesBetweenFestivals);

    public float GetFestivalFractionLeft()
    {
        return 1f - festivalTimer / Mathf.Max(1, Values.Monument.festivalDurationAges);
    }

    /// <summary>
    /// Not yet erected, faithful for the required ages and with enough resources in abundance.
    /// </summary>
    public bool BuildIsPossible => !isErected && faithfulAges >= agesRequired && HasAbundance;

    private bool HasAbundance => city.cProps.storage.HaveNumResourcesInAbundence(Values.map.abundantResourcesRequiredForMonument);

    private void Awake()
    {
        city = GetComponent<City>();
    }

    /// <summary>
    /// Picks the monument's tile on the ring just outside the city's boundary, and how long the
    /// city must be faithful before building it.
    /// </summary>
    public void Initialize()
    {
        var mapValues = Values.map;
        var ring = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
        IslandGetters.GetCircle(city.island, ring, city.centerTile.x, city.centerTile.y, mapValues.cityBoundariesCircle + 1);
        ring.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        _centerTile = ring.Count > 0 ? ring[UnityEngine.Random.Range(0, ring.Count)] : city.centerTile;
        Smooth.Pools.ListPool<Tile>.Instance.Release(ring);

        agesRequired = UnityEngine.Random.Range(mapValues.agesRequiredForMonumentMin, mapValues.agesRequiredForMonumentMax + 1);
    }

    /// <summary>
    /// Puts the saved monument object back in place at its tier.
    /// </summary>
    public void OnDeserialized()
    {
        if (!isErected) return;

        var prefab = MonumentLibrary.instance.TakeSpecificMonument((int)type);
        MonumentObject = PrefabHelper.Spawn<MonumentObject>(prefab, city.transform);
        MonumentObject.transform.position = _centerTile.point;
        MonumentObject.OnDeserialized(this, tier.ToInt() - 1);
    }

    public void Erect()
    {
        if (isErected) return;

        MonumentObject = MonumentLibrary.instance.SpawnRandomMonumentObject(city.transform);
        MonumentObject.transform.position = _centerTile.point;
        MonumentObject.Initialize(this);
        MonumentObject.AdvanceTier();

        isErected = true;
        type = (MonumentType)MonumentObject.monumentTypeIndex;
        tier = MonumentTier.One;
        buildingProject = CreateProject(MonumentObject.resourceReqTier2);

        city.ModifyNeed(Need.Esteem, Values.map.erectedEsteemModifier);
        OnAnyMonumentCreated(this);
    }

    /// <summary>
    /// Raises the monument one tier and sets up the project for the next. With skipEffects the
    /// followers' esteem is left alone.
    /// </summary>
    public void AdvanceMonumentTier(bool skipEffects)
    {
        if (!isErected || tier == MonumentTier.Three) return;

        tier = tier == MonumentTier.One ? MonumentTier.Two : MonumentTier.Three;
        MonumentObject.AdvanceTier();

        if (!skipEffects)
        {
            city.ModifyNeed(Need.Esteem, tier == MonumentTier.Two ? Values.map.tier1EsteemModifier : Values.map.tier2EsteemModifier);
        }

        buildingProject = tier == MonumentTier.Two ? CreateProject(MonumentObject.resourceReqTier3) : null;
    }

    private BuildingProject CreateProject(System.Collections.Generic.List<MonumentObject.ResourceRequirement> requirements)
    {
        var project = new MonumentProject(city);
        foreach (var requirement in requirements)
        {
            project.AddResourceCost(requirement.resourceType, requirement.amount);
        }
        return project;
    }

    /// <summary>
    /// Counts the ages of faithfulness towards building, and tells the city's thoughts why the
    /// monument or its festival has to wait.
    /// </summary>
    public void AgeUpdate()
    {
        bool faithful = city.cProps.faith.IsFaithAtOrAboveLove;
        faithfulAges = faithful ? faithfulAges + 1 : 0;

        var thoughts = city.cProps.cityThoughts;
        if (!isErected && !faithful && HasAbundance)
            thoughts.TriggerThought(ThoughtTrigger.CanBuildMonumentButNotFaithful);
        else
            thoughts.UnTriggerThought(ThoughtTrigger.CanBuildMonumentButNotFaithful, true);

        if (isErected && !faithful && !Festival.Value)
            thoughts.TriggerThought(ThoughtTrigger.WantFestivalButUnfaithful);
        else
            thoughts.UnTriggerThought(ThoughtTrigger.WantFestivalButUnfaithful, true);
    }

    /// <summary>
    /// A running festival counts down whatever the faith; the next one only counts up while the
    /// city is faithful.
    /// </summary>
    public void TimeUnitUpdate()
    {
        if (!isErected) return;

        float step = 1f / Mathf.Max(1, GameTime.GetInstance().timeUnitsPerAge);
        if (Festival.Value)
        {
            festivalTimer += step;
            if (festivalTimer >= Values.Monument.festivalDurationAges)
            {
                festivalTimer = 0f;
                Festival.Value = false;
            }
        }
        else if (city.cProps.faith.IsFaithAtOrAboveLove)
        {
            festivalTimer += step;
            if (festivalTimer >= Values.Monument.agesBetweenFestivals)
            {
                festivalTimer = 0f;
                Festival.Value = true;
            }
        }
    }

    public static string GetBonusString(MonumentType type, int tier)
    {
        return LocalizationUtility.GetTextValue(string.Format("MONUMENT_BONUS_{0}_TIER{1}", type.ToString().ToUpper(), tier));
    }
}
