/*
 * Runs one settlement on the island map: it tracks the city's followers, their grown children,
 * death huts, rites, frustrations, hut construction, razing and the city's visual evolution.
 * Initialize sets up a new city, and OnDeserialized rebuilds the same state after a protobuf-net
 * load. Both wire in the CityProperties subsystems, the frustration trackers, the filler huts and
 * the construction site. An outer game loop then drives the city through TimeUnitUpdate,
 * CycleUpdate and AgeUpdate. Birth and death flow through SpawnChild, EnqueueGrownChild,
 * AddNewFollowers/DeliverFollower and RemoveDeadFollowers/DeadFollower, and each of these changes
 * the shared followers list. City-wide needs are not stored; they are averaged over the followers
 * each time they are read.
 */
using Smooth.Algebraics;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Sylatro;
using Sylatro.Actions;
using ProtoBuf;
using Object = UnityEngine.Object;
using UnityEngine.Profiling;

/// <summary>
/// AsReferenceDefault makes protobuf-net track object identity, so every saved reference to the
/// same city is restored as one shared instance.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class City : MonoBehaviour, ICityID, ITarget, IWordApplicable, IClaimable
{
    /// <summary>
    /// One stage of the city's expansion, with its own unlock requirements. hutID 1 needs collected
    /// food, hutID 2 needs two expertises plus elapsed time, and hutID 3 needs a monument, a maxed
    /// expertise and elapsed time. The city keeps an array of these and advances through it with
    /// currentHutToUnlockIndex.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class HutUnlock
    {
        /// <summary>
        /// Back reference set by City.Initialize and City.OnDeserialized; every expertise and
        /// monument query below goes through it, so those methods must not run before it is
        /// assigned.
        /// </summary>
        [NonSerialized]
        [ProtoMember(4)]
        public City myCity;

        /// <summary>
        /// Selects which requirement branch RequirementsMet and GetRequirementsFraction use; values
        /// outside 1 to 3 match no branch, so such a hut never meets its requirements.
        /// </summary>
        [Range(1, 3)]
        [ProtoMember(5)]
        public int hutID;

        [ProtoMember(6)]
        public float timeToUnlock;

        [ProtoMember(7)]
        public float foodToCollect;

        /// <summary>
        /// Counts time units, one per UpdateRequirements call while the hut is still locked, and is
        /// compared against timeToUnlock.
        /// </summary>
        [ProtoMember(1)]
        private float timeElapsed;

        /// <summary>
        /// Once true, UpdateRequirements returns at once, so the follower cap bonus below is
        /// granted only once per hut.
        /// </summary>
        [ProtoMember(2)]
        private bool unlocked;

        [ProtoMember(3)]
        private float foodCollected;

        /// <summary>
        /// Parameterless so serializers can build an instance before filling its fields; myCity is
        /// assigned afterwards by the owning city.
        /// </summary>
        public HutUnlock() { }

        /// <summary>
        /// Accumulates with no upper clamp; GetFoodFraction clamps the displayed ratio instead.
        /// </summary>
        public void AddFood(float food)
        {
            foodCollected += food;
        }

        /// <summary>
        /// Mathf.InverseLerp clamps to 0..1 and returns 0 when timeToUnlock is 0, so a zero timer
        /// shows no progress here even though RequirementsMet treats it as reached.
        /// </summary>
        public float GetTimeFraction()
        {
            return Mathf.InverseLerp(0.0f, timeToUnlock, timeElapsed);
        }

        public float GetFoodFraction()
        {
            return Mathf.InverseLerp(0.0f, foodToCollect, foodCollected);
        }

        /// <summary>
        /// A missing expertise in the slot counts as below any level.
        /// </summary>
        public bool IsExpertiseAtOrAboveLevel(int index, int level)
        {
            var expertise = myCity.cProps.expertise.GetExpertiseByIndex(index);
            return expertise != null && expertise.Level >= level;
        }

        public ExpertiseType GetExpertiseType(int index)
        {
            var expertise = myCity.cProps.expertise.GetExpertiseByIndex(index);
            return expertise == null ? ExpertiseType.None : expertise.Type;
        }

        /// <summary>
        /// Until both slots are filled, only the first slot is reported. With both filled, the
        /// higher level wins, and a tie goes to the second slot: levels 2 and 2 return the second
        /// slot's type.
        /// </summary>
        public ExpertiseType GetHighestExpertiseType()
        {
            var expertise = myCity.cProps.expertise;
            var expertiseInFirstSlot = myCity.cProps.expertise.GetExpertiseByIndex(0);
            var expertiseInSecondSlot = myCity.cProps.expertise.GetExpertiseByIndex(1);

            if (expertise.HasAcquiredBothExpertise == false)
            {
                return expertiseInFirstSlot == null ? ExpertiseType.None : expertiseInFirstSlot.Type;
            }

            return expertiseInFirstSlot.Level > expertiseInSecondSlot.Level ? expertiseInFirstSlot.Type : expertiseInSecondSlot.Type;
        }

        public string GetExpertiseTierString(int index)
        {
            var expertise = myCity.cProps.expertise.GetExpertiseByIndex(index);
            return expertise == null ? "None" : string.Format("Tier {0}", expertise.Level.ToString());
        }

        /// <summary>
        /// Level 0, which GetHighestExpertiseLevel returns when nothing is acquired, maps to "None"
        /// rather than "Tier 0".
        /// </summary>
        public string GetHighestExpertiseTierString()
        {
            int expertiseLevel = GetHighestExpertiseLevel();
            return expertiseLevel == 0 ? "None" : string.Format("Tier {0}", expertiseLevel.ToString());
        }

        /// <summary>
        /// Same slot logic as GetHighestExpertiseType but yields the level. For example, first slot
        /// at 3 and second at 1 gives 3; with only the first slot filled at 2, it gives 2.
        /// </summary>
        public int GetHighestExpertiseLevel()
        {
            var expertise = myCity.cProps.expertise;
            var expertiseInFirstSlot = myCity.cProps.expertise.GetExpertiseByIndex(0);
            var expertiseInSecondSlot = myCity.cProps.expertise.GetExpertiseByIndex(1);

            if (expertise.HasAcquiredBothExpertise == false)
            {
                return expertiseInFirstSlot == null ? 0 : expertiseInFirstSlot.Level;
            }

            return expertiseInFirstSlot.Level > expertiseInSecondSlot.Level ? expertiseInFirstSlot.Level : expertiseInSecondSlot.Level;
        }

        /// <summary>
        /// Reads the tier from the second element of the Monument tuple, which is present only
        /// while the monument is erected.
        /// </summary>
        public string GetMonumentTierString()
        {
            return myCity.Monument.isSome ? string.Format("Tier {0}", myCity.Monument.value._2.ToInt().ToString()) : "None";
        }

        /// <summary>
        /// True as soon as any acquired expertise is at full level; one maxed expertise is enough
        /// for hutID 3.
        /// </summary>
        public bool HaveExpertiseMaxLevel()
        {
            foreach (var expertise in myCity.cProps.expertise.GetExpertises())
                if (expertise.IsFullLevel)
                {
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Called from City.TimeUnitUpdate for the current hut only. The timer advances one unit
        /// per call. The unlock itself also needs at least one grown child waiting in the city's
        /// queue, plus strictly more elapsed time than timeToUnlock. On success it clears
        /// FinishedBuilding and bumps FollowerCap through its setter.
        /// </summary>
        public void UpdateRequirements()
        {
            if (unlocked)
            {
                return;
            }

            timeElapsed += 1.0f;

            if (myCity.grownChildrenQueue.Count > 0 && timeElapsed > timeToUnlock)
            {
                if (RequirementsMet())
                {
                    myCity.FinishedBuilding = false;
                    myCity.FollowerCap += 1;
                    unlocked = true;
                }
            }
        }

        /// <summary>
        /// On success this marks building as finished and moves the city's current index to this
        /// hut's id, clamped to the array range. hutID 1 moves the index to 1, the second hut;
        /// hutID 3 clamps to index 2.
        /// </summary>
        public bool Unlock()
        {
            if (RequirementsMet())
            {
                myCity.FinishedBuilding = true;
                myCity.currentHutToUnlockIndex = Mathf.Clamp(hutID, 0, 2);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Progress for the UI, built from the same inputs as RequirementsMet. For hutID 2, each
        /// filled slot adds 0.2 at level 1 and 0.4 at higher levels, and a reached timer adds 0.2:
        /// levels 1 and 2 with time reached give 0.2 + 0.4 + 0.2 = 0.8. For hutID 3, the highest
        /// level adds 0.1 per level, plus 0.25 for a monument and 0.25 for time: level 3 with both
        /// gives 0.8. Unknown hut ids return 0.
        /// </summary>
        public float GetRequirementsFraction()
        {
            float fraction = 0.0f;

            if (hutID == 1)
            {
                fraction = Mathf.InverseLerp(0.0f, foodToCollect, foodCollected);
            }
            else if (hutID == 2)
            {
                var expertiseInFirstSlot = myCity.cProps.expertise.GetExpertiseByIndex(0);
                var expertiseInSecondSlot = myCity.cProps.expertise.GetExpertiseByIndex(1);

                fraction += expertiseInFirstSlot == null ? 0.0f : (expertiseInFirstSlot.Level == 1 ? 0.2f : 0.4f);
                fraction += expertiseInSecondSlot == null ? 0.0f : (expertiseInSecondSlot.Level == 1 ? 0.2f : 0.4f);
                fraction += timeElapsed >= timeToUnlock ? 0.2f : 0.0f;
            }
            else if (hutID == 3)
            {
                int expertiseLevel = GetHighestExpertiseLevel();
                fraction += expertiseLevel * 0.1f;
                fraction += myCity.Monument.isSome ? 0.25f : 0.0f;
                fraction += timeElapsed >= timeToUnlock ? 0.25f : 0.0f;
            }

            return fraction;
        }

        /// <summary>
        /// Each hut id has its own complete condition; hutID 2 needs both slots filled and each at
        /// level 2 or more, and hutID 3 also needs the timer to have reached timeToUnlock.
        /// </summary>
        public bool RequirementsMet()
        {
            if (hutID == 1 && foodCollected >= foodToCollect)
            {
                return true;
            }

            if (hutID == 2 && myCity.cProps.expertise.HasAcquiredBothExpertise &&
                IsExpertiseAtOrAboveLevel(0, 2) && IsExpertiseAtOrAboveLevel(1, 2) &&
                timeElapsed >= timeToUnlock)
            {
                return true;
            }

            if (hutID == 3 && myCity.Monument.isSome && HaveExpertiseMaxLevel() && timeElapsed >= timeToUnlock)
            {
                return true;
            }

            return false;
        }
    }

    //Proto serialized fields
    [ProtoMember(18)]
    private int id;
    /// <summary>
    /// The setter raises cityIndexChanged only when the value actually changes; Initialize writes
    /// the backing field directly, so the first id assignment raises no event.
    /// </summary>
    public int cityID
    {
        get { return id; }
        set
        {
            if (id != value)
            {
                id = value;

                if (cityIndexChanged != null)
                {
                    cityIndexChanged(id);
                }
            }
        }
    }
    public event NewCityEvent cityIndexChanged;

    /// <summary>
    /// [NonSerialized] keeps Unity's own serializer away from this field, while the ProtoMember
    /// attribute still includes it in protobuf-net saves; the same pairing recurs on the fields
    /// below.
    /// </summary>
    [NonSerialized]
    [ProtoMember(9, AsReference = true)]
    public List<Tile> tiles;
    [ProtoMember(1)]
    public Tile centerTile { get; private set; }

    /// <summary>
    /// Owns the hut slots around the city: BirthFollower and DeliverFollower take free hut tiles
    /// from it, and the construction site claims and releases its tile here.
    /// </summary>
    [NonSerialized]
    [ProtoMember(2)]
    public TileDomain followerDomain;

    /// <summary>
    /// Picked at random by SetRiteTiles on the ring just outside the city boundary.
    /// </summary>
    [NonSerialized]
    [ProtoMember(3)]
    public Tile riteCenterTile;

    [NonSerialized]
    [ProtoMember(4, AsReference = true)]
    public List<Tile> riteTiles;

    [NonSerialized]
    [ProtoMember(5)]
    public int riteParticipants;

    [NonSerialized]
    [ProtoMember(28)]
    public Tile socialRiteCenterTile;

    [NonSerialized]
    [ProtoMember(29, AsReference = true)]
    public List<Tile> socialRiteTiles;

    [ProtoMember(30)]
    public int socialRiteParticipants;

    [ProtoMember(11)]
    public bool isClaimed { get; set; }

    [ProtoMember(31)]
    public List<Farm> cityFarms;

    [NonSerialized]
    [ProtoMember(6)]
    public List<DeathHut> deathHuts;

    [NonSerialized]
    public Map map;

    [NonSerialized]
    [ProtoMember(7, AsReference = true)]
    public List<Follower> followers;

    /// <summary>
    /// Filled from outside this class; RemoveDeadFollowers processes the whole list through
    /// DeadFollower and then clears it.
    /// </summary>
    [NonSerialized]
    public List<Follower> deadFollowers;

    /// <summary>
    /// Starts as a no-op delegate so DeadFollower can invoke it without a null check.
    /// </summary>
    [NonSerialized]
    public Action<Follower> OnFollowerDied = _ => { };

    /// <summary>
    /// Starts at 3; BuildNewHut raises it by one per completed hut until it reaches
    /// Values.map.followerCap.
    /// </summary>
    [ProtoMember(49)]
    private int followerCap = 3;

    [NonSerialized]
    [ProtoMember(24)]
    public string cityNameFirstLocalizationKey = string.Empty;

    [NonSerialized]
    [ProtoMember(26)]
    public string cityNameSecondLocalizationKey = string.Empty;

    [NonSerialized]
    public Action<string> OnCityNameChanged = _ => { };

    public UnityEngine.GameObject cityEvolutionPrefab;

    /// <summary>
    /// Stores the GameObject name in the save so a loaded city keeps the name SetCityName gave it.
    /// </summary>
    [ProtoMember(32)]
    private string objectName {
        get { return name; }
        set { name = value; }
    }

    [ProtoMember(33)]
    private string cityName = string.Empty;

    /// <summary>
    /// The four frustration trackers are created in Initialize and restored from the save; their
    /// events are not saved, so both Initialize and OnDeserialized subscribe handlers.
    /// </summary>
    [ProtoMember(50)]
    private IntervalFrustration safetyFrustration;

    [ProtoMember(51)]
    private IntervalFrustration fellowshipFrustration;

    [ProtoMember(52)]
    private TimedFrustration abundanceFrustration;

    [ProtoMember(58)]
    private ValueFrustration _esteemFrustration;

    /// <summary>
    /// Grown children waiting to move into their own hut; AddNewFollowers drains it, and
    /// HutUnlock.UpdateRequirements only unlocks while it is non-empty.
    /// </summary>
    [ProtoMember(37)]
    public ProtoWrap.Queue<ChildData> grownChildrenQueue;

    [UnityEngine.SerializeField]
    private ParticleSystem festivalParticle;

    public Harbour harbour;
    public Vector3 boatPosition;

    /// <summary>
    /// Base value behind DiplomacyWarRatio, which adds random jitter on each read.
    /// </summary>
    [ProtoMember(41)]
    private float diplomacyWarRatio;

    [ProtoMember(39)]
    public CityTerraformProject terraformProject;

    [ProtoMember(10)]
    public CityTiers cityTiers;

    public Sylatro.Influence influence;
    public CityLeaderAnimation cityLeaderAnimator;
    public Sprite citySymbolSprite;
    public FeedbackControls feedbackControls;
    public CityReactions cityReactions;

    [ProtoMember(12)]
    public CityProperties cProps;

    [NonSerialized]
    [ProtoMember(13)]
    private CityNeeds __NOT_USED__needs; // this is just here in case it is used in old savegames, but we don't use it anymore!

    [ProtoMember(14)]
    public bool isRazed { get; set; }

    [NonSerialized]
    [ProtoMember(15)]
    public int razeDespawnTimer;

    public FillerHuts fillerHuts;

    [NonSerialized]
    [ProtoMember(27)]
    public int numberOfBirthedFollowers;

    [NonSerialized]
    public bool tradeTreatiesDirty;

    [ProtoMember(35)]
    public CityRelations cityRelations;

    [NonSerialized]
    [ProtoMember(36)]
    public CityObstructions obstructions;

    /// <summary>
    /// OverwriteList makes a load replace the array configured on the prefab instead of appending
    /// to it, so the hut count stays as saved.
    /// </summary>
    [ProtoMember(53, OverwriteList = true)]
    public HutUnlock[] lockedHuts;

    /// <summary>
    /// Index into lockedHuts for the hut currently being worked towards; HutUnlock.Unlock moves it
    /// and TimeUnitUpdate ticks only that entry.
    /// </summary>
    [ProtoMember(54)]
    private int currentHutToUnlockIndex;

    [NonSerialized]
    [ProtoMember(55)]
    public ConstructionSite hutConstructionSite;

    [ProtoMember(56)]
    private bool spawnNewConstructionSite;

    [ProtoMember(57)]
    [NonSerialized]
    public bool canBuildHut;

    [ProtoMember(38)]
    private bool isCityNameDirty;

    [UnityEngine.SerializeField]
    private GameObject cityHighlightObject;

    private int[] faithWorldObjectOffsets;

    //Deferred members for Border functionality
    private Material borderMaterial;
    [UnityEngine.SerializeField]
    private MeshRenderer borderRenderer;

    [NonSerialized]
    [ProtoMember(25, AsReference = true)]
    public List<Tile> worldFeedbackObjectDomain;
    
    [ProtoMember(40)]
    public int timeSinceMove;

    /// <summary>
    /// This counter and the three like it are set to -1 in TimeUnitUpdate whenever their condition
    /// fails and incremented in CycleUpdate, so they count consecutive cycles the condition has
    /// held.
    /// </summary>
    [ProtoMember(42)]
    private int faithfulForNrCycles = 0;

    [ProtoMember(43)]
    private int unfaithfulForNrCycles = 0;

    [ProtoMember(44)]
    private bool movedDuringAgressiveEx = false;

    [ProtoMember(45)]
    private int lotOfFoodForNrCycles = 0;
    
    [ProtoMember(48)]
    private int indifferentForNrCycles = 0;

    /// <summary>
    /// Six district slots driving the evolution model; created lazily in InitCityEvolution and
    /// updated from CityDistrictEvent.
    /// </summary>
    [ProtoMember(60)]
    private CityDistrict[] districts;

    [ProtoMember(46)]
    private bool beenRenamed                = false;

    [ProtoMember(47)]
    private int birthsSinceRename           = 0;

    /// <summary>
    /// Captured once from Unity's global random state and saved, so the randomized evolution model
    /// is rebuilt identically after loading.
    /// </summary>
    [ProtoMember(61)]
    private Option<UnityEngine.Random.State> cityEvolutionRandomState;

    /// <summary>
    /// Incremented once per AgeUpdate; IsNewlyFoundedCity compares it against
    /// Values.map.newCityAges.
    /// </summary>
    [ProtoMember(62)]
    private uint agesExisted = 0;

    /// <summary>
    /// Static, so the "few followers left" warning in DeadFollower is rate-limited across all
    /// cities, not per city.
    /// </summary>
    private static float _lastTimeFewFollowersLeft = float.NegativeInfinity;

    /// <summary>
    /// Static hook raised after AddFollower or RemoveFollower actually changes the list; it
    /// receives the live list, not a copy.
    /// </summary>
    public static Action<City, ICollection<Follower>> OnCityFollowerListChanged = (_, __) => { };

    #region Properties
    /// <summary>
    /// Tiles whose water energy the city drains each age; filled once on first setup and kept to
    /// walkable, non-mountain-edge tiles.
    /// </summary>
    private List<Tile> drainTiles = new List<Tile>();

    [NonSerialized]
    [ProtoMember(34)]
    public Island island;
    [NonSerialized]
    public CommandmentManager cmdManager;

    /// <summary>
    /// Lazily filtered on each enumeration, so it reflects followers' current deathEvent flags
    /// rather than a snapshot.
    /// </summary>
    public IEnumerable<Follower> LivingFollowers { get { return followers.Where(f => f.deathEvent == false); } }
    public IEnumerable<ChildData> Children
    {
        get { return LivingFollowers.SelectMany(f => f.children); }
    }

    public int FollowerCap
    {
        get { return followerCap; }
        set
        {
            if (value <= Values.map.followerCap)
            {
                canBuildHut = true;
            }
        }
    }
    
    /// <summary>
    /// True once the followers list, which can still hold followers marked for death, has reached
    /// FollowerCap.
    /// </summary>
    public bool FollowerCapReached { get { return CanAddFollowers == false; } }

    public bool CanAddFollowers { get { return followers.Count < FollowerCap; } }

    public IntervalFrustration SafetyFrustration
    {
        get { return safetyFrustration; }
    }

    public IntervalFrustration FellowshipFrustration
    {
        get
        {
            return fellowshipFrustration;
        }
    }

    public TimedFrustration AbundanceFrustration
    {
        get
        {
            return abundanceFrustration;
        }
    }

    public ValueFrustration EsteemFrustration
    {
        get
        {
            return _esteemFrustration;
        }
    }

    /// <summary>
    /// None unless the monument is erected; otherwise it pairs the monument type with its tier.
    /// </summary>
    public Option<Smooth.Algebraics.Tuple<MonumentType, MonumentTier>> Monument
    {
        get
        {
            var monument = cProps.monument;
            return monument.IsErected ? Option.Some(Smooth.Algebraics.Tuple.Create(monument.Type, monument.Tier)) : Option<Smooth.Algebraics.Tuple<MonumentType, MonumentTier>>.None;
        }
    }

    public Reactive<bool> Festival
    {
        get
        {
            return cProps.monument.Festival;
        }
    }

    /// <summary>
    /// Festival.Value is tested first, so Monument.value is read only while a festival runs. The
    /// tier must match exactly here, while CheckFestivalMinTier accepts that tier or any higher
    /// one.
    /// </summary>
    public bool CheckFestival(MonumentType type, MonumentTier tier)
    {
        return (Festival.Value && (Monument.value._1 == type && Monument.value._2 == tier));
    }

    public bool CheckFestivalMinTier(MonumentType type, MonumentTier minTier)
    {
        return (Festival.Value && (Monument.value._1 == type && Monument.value._2 >= minTier));
    }

    public bool HasHarbor { get { return harbour != null; } }

    /// <summary>
    /// Counts only alive, non-migrating followers. It is true only when that count equals the
    /// map-wide follower cap and exactly three of them have children.
    /// </summary>
    public bool IsOverpopulated
    {
        get
        {
            int followersAlive = 0;
            int followersWithChild = 0;
            foreach (var follower in this.followers)
            {
                if (follower.IsAlive && (!follower.IsMigrating))
                {
                    ++followersAlive;
                    if (follower.children.Count > 0)
                    {
                        ++followersWithChild;
                    }
                }
            }
            return ((followersAlive == Values.map.followerCap) && (followersWithChild == 3));
        }
    }

    /// <summary>
    /// Each read returns a uniform random value within one unit of the stored ratio: a stored 3
    /// reads somewhere in 2 to 4.
    /// </summary>
    public float DiplomacyWarRatio
    {
        get { return Random.Range(diplomacyWarRatio - 1, diplomacyWarRatio + 1); }
        set { diplomacyWarRatio = value; }
    }

    [ProtoMember(59)]
    public bool FinishedBuilding { get; set; }
    public int CurrentHutToUnlockIndex { get { return currentHutToUnlockIndex; } }

    public int FaithfulForCycles { get { return faithfulForNrCycles; } }
    public int UnfaithfulForCycles { get { return unfaithfulForNrCycles; } }

    public bool MovedDuringAgressiveEx
    {
        get { return movedDuringAgressiveEx; }
        set
        {
            movedDuringAgressiveEx = value;
        }
    }

    public int LotOfFoodForNrCycles { get { return lotOfFoodForNrCycles; } }
    public int IndifferentForNrCycles { get { return indifferentForNrCycles; } }

    public int BirthsSinceRename { get { return birthsSinceRename; } }

    /// <summary>
    /// No bounds check; currentHutToUnlockIndex stays within 0..2 through the clamp in
    /// HutUnlock.Unlock.
    /// </summary>
    public HutUnlock NextHutToUnlock { get { return lockedHuts[currentHutToUnlockIndex]; } }

    #endregion

    #region Initializations
    /// <summary>
    /// Factory used while loading: it takes the map from the save context and spawns the city
    /// prefab under the map's city folder before protobuf-net fills its members.
    /// </summary>
    public static City Create(SerializationContext context)
    {
        var saveContext = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<City>(saveContext.map.cityPrefab, saveContext.map.cityFolder);
    }

    /// <summary>
    /// Runs before both Initialize and deserialization, so the collections exist before either one
    /// fills them. tiles, followerDomain and cityFarms are not created here.
    /// </summary>
    private void Awake()
    {
        cityTiers = GetComponent<CityTiers>();
        cProps = GetComponent<CityProperties>();
        cityRelations = GetComponent<CityRelations>();

        riteTiles = Memory.New<List<Tile>>();
        socialRiteTiles = Memory.New<List<Tile>>();
        deathHuts = Memory.New<List<DeathHut>>();
        followers = Memory.New<List<Follower>>();
        deadFollowers = Memory.New<List<Follower>>();
        grownChildrenQueue = Memory.New<ProtoWrap.Queue<ChildData>>();
        obstructions = Memory.New<CityObstructions>();
        highlightedByObjects = Memory.New<List<HighlightedBy>>();
        worldFeedbackObjectDomain = Memory.New<List<Tile>>();

    }

    /// <summary>
    /// Subscribes in Start rather than Awake, so cProps.monument has been assigned in Awake by
    /// then.
    /// </summary>
    private void Start()
    {
        Festival.OnValueChanged += OnFestivalStart;
    }

    /// <summary>
    /// Sets up a freshly founded city. The order matters: island and centerTile must be set before
    /// the drain tiles and rite tiles are computed. cProps.ourCity must be set before the
    /// CityProperties subsystems initialize. Each HutUnlock needs its city before
    /// SpawnNewHutConstructionSite passes the hut index to the site.
    /// </summary>
    public void Initialize(int setID, Tile setCenterTile, List<Tile> setTiles, Map setMap, Island setIsland, CommandmentManager setCmdManager, FeedbackControls setFeedbackControls, Sprite p_citySymbolSprite, AdvisorManager setAdvisorManager, Material setBorderMaterial)
    {
        id = setID;
        map = setMap;
        island = setIsland;
        cmdManager = setCmdManager;
        feedbackControls = setFeedbackControls;

        centerTile = setCenterTile;
        transform.position = setCenterTile.point;

        tiles = setTiles;

        // Runs before any district or random state exists, so this creates the six empty districts
        // and captures a new random state.
        InitCityEvolution();

        // drainTiles is not saved, so the same guarded fill appears in OnDeserialized; the guard
        // keeps a second call from adding duplicate tiles.
        if (drainTiles.Count == 0)
        {
            IslandGetters.GetFilledCircle(island, drainTiles, centerTile.x, centerTile.y, Values.map.cityEnergyDrainRadius);
            drainTiles.RemoveAll(t => !TileHelpers.IsWalkable(t) || t.type == Tile.Type.MountainEdge);
        }

        SetRiteTiles();

        // Subsystems below reach the city through this back reference during their own Initialize
        // calls.
        cProps.ourCity = this;

        cProps.monument.Initialize();
        cProps.trade.Initialize();
        cProps.faith.Initialize(cProps);
        cProps.expertise.Initialize();

        influence.Init(this);

        // Safety and fellowship use an age cooldown between frustrations. Abundance also uses a
        // duration, and esteem is driven by values via _esteemFrustration.TimeUnitUpdate.
        safetyFrustration = new IntervalFrustration(Values.follower.safetyFrustrationAgeCooldown, Need.Safety);
        fellowshipFrustration = new IntervalFrustration(Values.follower.fellowshipFrustrationAgeCooldown, Need.Fellowship);
        abundanceFrustration = new TimedFrustration(Values.follower.abundanceFrustrationTime, Values.follower.abundanceFrustrationAgeCooldown, Need.Surplus);
        _esteemFrustration = new ValueFrustration(Need.Esteem);

        // Only safety and abundance report being sated; all four report activation for the
        // statistics.
        safetyFrustration.OnFrustrationSated += OnFrustrationSated;
        abundanceFrustration.OnFrustrationSated += OnFrustrationSated;
        safetyFrustration.OnFrustrationActivated += OnFrustrationStarted;
        abundanceFrustration.OnFrustrationActivated += OnFrustrationStarted;
        fellowshipFrustration.OnFrustrationActivated += OnFrustrationStarted;
        _esteemFrustration.OnFrustrationActivated += OnFrustrationStarted;

        // Setting the timer to the full cooldown makes FollowersCanMove true straight away for a
        // new city.
        timeSinceMove = Values.map.cityMigrateCooldown;

        borderMaterial = setBorderMaterial;
        borderRenderer.sharedMaterial = borderMaterial;

        borderRenderer.enabled = false;

        cityFarms = Memory.New<List<Farm>>();

        citySymbolSprite = p_citySymbolSprite;
        // Marks every city tile and queues it for an island refresh so other systems see the City
        // flag.
        foreach (var tile in tiles)
        {
            tile.SetFlag(Tile.Flag.City);
            island.SetDirty(tile, Island.DirtyMode.All);
        }

        SetCitySymbol(p_citySymbolSprite);

        name = "City " + setID;

        Harbour.AttemptPlaceHarbour(this);
        if (HasHarbor)
        {
            EventManager.Invoke(GameEvents.CityEvent.BuildCoastCity());
            var cityAudioSource = GetComponent<AudioSource>();
            cityAudioSource.Play();
        }

        fillerHuts.city = this;

        // Hut centre tiles and world-feedback tiles are excluded so filler huts do not spawn on
        // them; the feedback tiles' filler groups are then activated one by one.
        var exceptionTiles = new List<Tile>(followerDomain.GetHutCenterTiles());
        exceptionTiles.AddRange(worldFeedbackObjectDomain);

        fillerHuts.SpawnHuts(centerTile, exceptionTiles);

        for (int i = 0; i < worldFeedbackObjectDomain.Count; i++)
        {
            fillerHuts.ActivateFillerHutGroupByParentTile(worldFeedbackObjectDomain[i], true);
        }

        if (GlobalGameStatsManager.instance.drawCityBorders)
        {
            MarkInfluenceTiles();
        }

        // An empty city list at this point means this is the first city, so the start biome is
        // recorded instead of raising build events. Jungle and dry jungle share one event, and
        // other biomes raise only the generic Built event.
        if (map.cities.Count > 0)
        {
            EventManager.Invoke(GameEvents.CityEvent.Built(this));

            switch (centerTile.type)
            {
                case Tile.Type.Desert:
                    EventManager.Invoke(GameEvents.CityEvent.BuildDesertCity());
                    break;
                case Tile.Type.Savannah:
                    EventManager.Invoke(GameEvents.CityEvent.BuildSavannhaCity());
                    break;
                case Tile.Type.DryJungle:
                case Tile.Type.Jungle:
                    EventManager.Invoke(GameEvents.CityEvent.BuildJungleCity());
                    break;
                case Tile.Type.Volcanic:
                    EventManager.Invoke(GameEvents.CityEvent.CityOnVolcanicGround());
                    break;
            }
        }
        else
        {
            Statistics.GetInstance().Data.startLocation = centerTile.type;
        }

        // Must precede SpawnNewHutConstructionSite, which reads hut data through these back
        // references.
        for (int i = 0; i < lockedHuts.Length; i++)
            lockedHuts[i].myCity = this;

        SpawnNewHutConstructionSite();

        map.miniMapCamera.AddCitySymbol(this);
    }

    /// <summary>
    /// Unity reports destroyed objects as false, so any follower destroyed without being removed is
    /// dropped before saving. Walking backwards keeps RemoveAt from skipping the next entry.
    /// </summary>
    [ProtoBeforeSerialization]
    private void OnSerialize()
    {
        for (int i = followers.Count - 1; i >= 0; --i)
        {
            if (!followers[i])
            {
                followers.RemoveAt(i);
                Debug.LogWarningFormat("Removed null follower from city {0}", cityName);
            }
        }
    }

    /// <summary>
    /// Restores what the save does not hold: scene references, renderer state, filler huts, event
    /// subscriptions and follower parenting. Unlike Initialize, it raises no build events and
    /// reuses the saved tiles, id and frustration objects.
    /// </summary>
    public void OnDeserialized(Map setMap, CommandmentManager setCmdManager, FeedbackControls setFeedbackControls, Sprite p_citySymbolSprite, AdvisorManager setAdvisorManager, Material setBorderMaterial)
    {
        map = setMap;

        cmdManager = setCmdManager;
        feedbackControls = setFeedbackControls;

        borderMaterial = setBorderMaterial;
        borderRenderer.sharedMaterial = borderMaterial;

        borderRenderer.enabled = false;

        influence.Init(this);

        transform.position = centerTile.point;

        SetCitySymbol(p_citySymbolSprite);
        fillerHuts.city = this;

        var exceptionTiles = new List<Tile>(followerDomain.GetHutCenterTiles());
        exceptionTiles.AddRange(worldFeedbackObjectDomain);

        fillerHuts.SpawnHuts(centerTile, exceptionTiles);

        // Event subscriptions are not serialized, so the handlers wired in Initialize are attached
        // again to the restored trackers.
        safetyFrustration.OnFrustrationSated += OnFrustrationSated;
        abundanceFrustration.OnFrustrationSated += OnFrustrationSated;
        safetyFrustration.OnFrustrationActivated += OnFrustrationStarted;
        abundanceFrustration.OnFrustrationActivated += OnFrustrationStarted;
        fellowshipFrustration.OnFrustrationActivated += OnFrustrationStarted;
        _esteemFrustration.OnFrustrationActivated += OnFrustrationStarted;
        // Each follower is reparented under this city, given its scene references back,
        // re-registered in the map's global list, and its filler hut group reactivated.
        foreach (var follower in followers)
        {
            follower.transform.SetParent(transform, false);
            follower.OnDeserialized(this, map, cmdManager);

            map.followers.Add(follower);
            fillerHuts.ActivateFillerHutGroupByParentTile(follower.homeTile, true);
        }

        for (int i = 0; i < worldFeedbackObjectDomain.Count; i++)
        {
            fillerHuts.ActivateFillerHutGroupByParentTile(worldFeedbackObjectDomain[i], true);
        }

        if (cityFarms == null) cityFarms = Memory.New<List<Farm>>();

        Harbour.AttemptPlaceHarbour(this);
        if (HasHarbor)
        {
            var cityAudioSource = GetComponent<AudioSource>();
            cityAudioSource.Play();
        }

        cProps.monument.OnDeserialized();
        cProps.faith.OnDeserialized(cProps);
        cProps.expertise.OnDeserialized();

        if (GlobalGameStatsManager.instance.drawCityBorders)
        {
            MarkInfluenceTiles();
        }

        if (drainTiles.Count == 0)
        {
            IslandGetters.GetFilledCircle(island, drainTiles, centerTile.x, centerTile.y, Values.map.cityEnergyDrainRadius);
            drainTiles.RemoveAll(t => !TileHelpers.IsWalkable(t) || t.type == Tile.Type.MountainEdge);
        }

        // HutUnlock.myCity is not saved, so the back references are restored before the
        // construction site reads hut data.
        for (int i = 0; i < lockedHuts.Length; i++)
            lockedHuts[i].myCity = this;

        if (hutConstructionSite != null)
        {
            hutConstructionSite.OnDeserialized();
            hutConstructionSite.SetConstructionHutData(currentHutToUnlockIndex, this);
            hutConstructionSite.AddDefaultDecorationTiles(island);
            hutConstructionSite.ReDecorate();
        }

        map.miniMapCamera.AddCitySymbol(this);

        // Runs last and reuses the saved districts and random state, so the evolution model
        // appears as it did when saved.
        InitCityEvolution();
    }

    /// <summary>
    /// Builds the city's evolution model and keeps it in sync with district events. The ?? keeps
    /// saved districts, and a missing random state is captured once. Razed districts are shown
    /// active, and the maximum-district visual turns on when no district is empty.
    /// </summary>
    private void InitCityEvolution()
    {
        // Default is six districts, indices 0 to 5, all empty.
        districts = districts ?? Enumerable.Range(0, 6).Select(i =>
            new CityDistrict() {
                index = i,
                state = CityDistrictState.Empty
            }).ToArray();

        // Copying the global random state the first time makes later Randomize calls repeat the
        // same layout for this city.
        cityEvolutionRandomState = cityEvolutionRandomState.isNone ? 
            Option.Some(UnityEngine.Random.state) : 
            cityEvolutionRandomState;

        var cityEvolution = Instantiate(cityEvolutionPrefab, transform).transform;

        CityEvolution.Randomize(cityEvolution, cityEvolutionRandomState.value);

        foreach (var district in districts)
        {
            CityEvolution.SetDistrict(cityEvolution, district);
            if (district.state == CityDistrictState.Razed)
            {
                CityEvolution.SetDistrictActive(cityEvolution, district.index, true);
            }
        }

        Func<bool> isFull = () => districts.All(d => d.state != CityDistrictState.Empty);

        CityEvolution.SetMaxDistrictActive(cityEvolution, isFull());
        CityEvolution.SetTilesObstructed(cityEvolution, true);

        // Ignores events for other cities and repeats of a district's current state, so each real
        // change updates the model once.
        EventManager.Subscribe<GameEvents.CityDistrictEvent>(
            e => {
                if (e.city == this && districts[e.district.index].state != e.district.state)
                {
                    districts[e.district.index] = e.district;
                    CityEvolution.SetDistrict(cityEvolution, e.district);

                    // Counts followers minus those queued as dead: six living entries turns the
                    // maximum district on.
                    if ((followers.Count - deadFollowers.Count) == 6)
                    {
                        CityEvolution.SetMaxDistrictActive(cityEvolution, true);
                    }

                    // Once all six districts are filled and at least one is freshly created, the
                    // destroyed look of the maximum district is cleared.
                    if (isFull())
                    {
                        if (districts.Any(d => d.state == CityDistrictState.Created))
                        {
                            CityEvolution.SetMaxDistrictDestroyed(cityEvolution, false);
                        }
                    }
                }
            }
        ).AddTo(this);

        EventManager.Subscribe<GameEvents.CityEvent>(
            e => {
                if (e.city == this)
                {
                    if (e.IsRazed)
                    {
                        CityEvolution.SetAllDestroyed(cityEvolution, true);
                    }
                    else if (e.IsRemoved)
                    {
                        CityEvolution.SetTilesObstructed(cityEvolution, false);
                    }
                }
            }
        ).AddTo(this);
    }

    /// <summary>
    /// Puts the timers at their full cooldown, which makes movement available at once rather than
    /// restarting a wait. With onlyCity false, every follower's timer and the aggressive-expansion
    /// flag are reset too.
    /// </summary>
    private void ResetMigrationTimers(bool onlyCity = false)
    {
        timeSinceMove = Values.map.cityMigrateCooldown;

        if (!onlyCity)
        {
            foreach (var follower in followers)
            {
                follower.timeSinceMove = Values.map.followerMigrateCooldown;
            }

            movedDuringAgressiveEx = false;
        }
    }

    //This function defines where the City Border is.
    public void MarkInfluenceTiles()
    {
        // A higher cityBorderDetail gives a smaller spacing and so more border points: a detail of
        // 15 keeps points at least 5 units apart.
        int m_radius = 20 - Values.map.cityBorderDetail;

        var lastMarkedBorderPoint = Vector3.zero;
        float y = 0.0f;
        float minY = 0.0f;

        var border = Smooth.Pools.ListPool<Vector3>.Instance.Borrow();

        foreach (var edge in influence.edgeTiles)
        {
            var v = edge.point;
            var v2 = (v - lastMarkedBorderPoint).ToFlat();
            var dist = v2.sqrMagnitude;

            // Compares squared horizontal distance to the last kept point; the first point is
            // measured from the world origin, since lastMarkedBorderPoint starts at zero.
            if (dist > (m_radius * m_radius))
            {
                // Points above borderMaxAllowedHeight reuse minY, the raw height of the last low
                // point, so the border does not climb mountains.
                if (v.y < Values.map.borderMaxAllowedHeight)
                {
                    y = v.y + Values.map.borderHeightOverGround;
                    minY = v.y;
                }
                else
                {
                    y = minY;
                }

                // Stored in local space because the border mesh is rendered under this city's
                // transform.
                border.Add(transform.InverseTransformPoint(v.x, y, v.z));

                lastMarkedBorderPoint = v;
            }
        }

        // The built mesh is released only in OnDestroy, so calling this again replaces sharedMesh
        // without destroying the earlier mesh.
        var mesh = BorderBuilder.BuildMesh(border, 10.0f);

        var meshFilter = borderRenderer.GetComponent<MeshFilter>();
        meshFilter.sharedMesh = mesh;
        Smooth.Pools.ListPool<Vector3>.Instance.Release(border);
    }
    #endregion

    #region Counters
    /// <summary>
    /// Runs once per time unit. A -1 on a counter marks that its condition failed during this unit,
    /// and the next CycleUpdate raises it to 0. Only the current locked hut's timer is ticked.
    /// </summary>
    public void TimeUnitUpdate()
    {
        WarriorCooldownUpdate();
        UpdateMoveCooldown();
        cProps.cityTraits.TimeUnitUpdate();

        if (cProps.faith.IsFaithAtOrAboveLove == false)
        {
            faithfulForNrCycles = -1;
        }
        if (cProps.faith.IsFaithBelowHate == false)
        {
            unfaithfulForNrCycles = -1;
        }

        if (cProps.faith.GetFaithLevel != FaithLevel.Indifferent)
        {
            indifferentForNrCycles = -1;
        }

        if (cProps.storage.Has75PercentFood == false)
        {
            lotOfFoodForNrCycles = -1;
        }

        cProps.monument.TimeUnitUpdate();

        // Only the current hut's timer advances; later huts start counting only once the index
        // moves to them.
        lockedHuts[currentHutToUnlockIndex].UpdateRequirements();
        _esteemFrustration.TimeUnitUpdate(this);
    }

    /// <summary>
    /// Updates the cooldown of only the first follower that cannot send a warrior, so several
    /// cooling warriors recover one after another in list order.
    /// </summary>
    private void WarriorCooldownUpdate()
    {
        foreach (var t in followers)
        {
            if (!t.CanSendWarrior)
            {
                t.UpdateWarriorCooldown();
                break;
            }
        }
    }

    private void UpdateMoveCooldown()
    {
        if (timeSinceMove < Values.map.cityMigrateCooldown)
        {
            ++timeSinceMove;
        }
    }

    /// <summary>
    /// The death-hut loop advances the index only when nothing was removed, so each hut is visited
    /// once even as the list shrinks.
    /// </summary>
    public void AgeUpdate()
    {
        for (int i = 0; i < deathHuts.Count;)
        {
            var deathHut = deathHuts[i];
            if (deathHut.AddTime())
            {
                deathHuts.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
        // Razed cities keep draining energy and updating frustrations, but their monument no
        // longer ages.
        if (isRazed == false)
        {
            cProps.monument.AgeUpdate();
        }
        DrainEnergy();
        UpdateFrustrations();
        CheckCityLevelFrustrations();

        ++agesExisted;
    }

    /// <summary>
    /// Razed cities freeze these streak counters.
    /// </summary>
    public void CycleUpdate()
    {
        if (isRazed == false)
        {
            ++faithfulForNrCycles;
            ++unfaithfulForNrCycles;
            ++indifferentForNrCycles;
            ++lotOfFoodForNrCycles;
        }
    }

    /// <summary>
    /// Counts population as followers plus all their children: three followers with two children
    /// between them gives 5. The drain is the base rate times the curve at that population, minus
    /// the tech-tree bonus, applied to drainTiles.
    /// </summary>
    public void DrainEnergy()
    {
        if (followers.Count > 0)
        {
            var mapValues = Values.map;

            int population = 0;
            foreach (var follower in followers)
            {
                ++population;
                if (follower.children.Count > 0)
                {
                    population += follower.children.Count;
                }
            }

            float energyToDrain = mapValues.cityEnergyDrainBase * mapValues.cityEnergyDrainMultiplier.Evaluate(population);

            float energyDrain = energyToDrain - TechTree.Bonuses.CityWaterConsumption(this, energyToDrain);
            centerTile.island.water.DrainEnergy(drainTiles, energyDrain, centerTile, NewWater.EnergyModifierID.Follower, true);
        }
    }

    /// <summary>
    /// Processes every queued dead follower, then clears the queue. If any of them had a child
    /// ready to move out, the grown-children queue is rebuilt, dropping entries whose parent is no
    /// longer alive.
    /// </summary>
    public void RemoveDeadFollowers()
    {
        bool ownChildAvailable = false;
        for (int count = deadFollowers.Count, i = 0; i < count; ++i)
        {
            var follower = deadFollowers[i];

            foreach (var child in follower.children)
            {
                if (child.CanMoveOut)
                {
                    ownChildAvailable = true;
                }
            }

            DeadFollower(follower);
        }
        deadFollowers.Clear();

        if (ownChildAvailable)
        {
            RebuildGrownChildrenQueue();
        }
    }

    /// <summary>
    /// Filters through a pooled copy so the queue keeps its order while dropping children whose
    /// parent is dead.
    /// </summary>
    public void RebuildGrownChildrenQueue()
    {
        var children = Smooth.Pools.ListPool<ChildData>.Instance.Borrow();

        children.AddRange(grownChildrenQueue);
        grownChildrenQueue.Clear();

        foreach (var child in children)
        {
            if (child.myParent.IsAlive)
            {
                grownChildrenQueue.Enqueue(child);
            }
        }
        Smooth.Pools.ListPool<ChildData>.Instance.Release(children);
    }

    /// <summary>
    /// Tries to move every waiting child into its own hut. Children that fail but still belong to
    /// this city are re-queued only after the loop; re-queuing inside it would keep the loop from
    /// ending. Failed children of other cities are dropped.
    /// </summary>
    public void AddNewFollowers()
    {
        var leftoverChildren = Smooth.Pools.ListPool<ChildData>.Instance.Borrow();

        while (grownChildrenQueue.Count > 0)
        {
            var child = grownChildrenQueue.Dequeue();
            if (DeliverFollower(child) == false && child.myCity == this)
            {
                leftoverChildren.Add(child);
            }
        }

        foreach (var child in leftoverChildren)
        {
            grownChildrenQueue.Enqueue(child);
        }
        Smooth.Pools.ListPool<ChildData>.Instance.Release(leftoverChildren);
    }

    /// <summary>
    /// Silently ignores the follower at the cap, so callers must check CanAddFollowers when they
    /// need to know.
    /// </summary>
    public void AddFollower(Follower follower)
    {
        if (CanAddFollowers == false) return;

        followers.Add(follower);
        OnCityFollowerListChanged(this, followers);
    }

    public void RemoveFollower(Follower follower)
    {
        if (followers.Remove(follower) == false) return;

        OnCityFollowerListChanged(this, followers);
    }
    #endregion

    private void LateUpdate()
    {
        if (terraformProject != null && terraformProject.CheckIfFinished())
        {
            EventManager.Invoke(new GameEvents.TerraformEvent() {
                project = terraformProject,
                type = GameEvents.TerraformEvent.Type.Completed
            });
            terraformProject = null;
        }
        else if (terraformProject != null)
        {
            terraformProject.UpdateWorkTiles();
        }
    }

    /// <summary>
    /// Keeps the queue free of duplicates, so a child is delivered at most once.
    /// </summary>
    public void EnqueueGrownChild(ChildData followerChild)
    {
        if (grownChildrenQueue.Contains(followerChild)) return;

        grownChildrenQueue.Enqueue(followerChild);
    }

    /// <summary>
    /// Flags every current follower; DeliverFollower calls this on the receiving city before
    /// spawning the new follower.
    /// </summary>
    public void BirthEvent()
    {
        for (int count = followers.Count, i = 0; i < count; i++)
        {
            followers[i].birthEvent = true;
        }
    }

    /// <summary>
    /// Spawns a new adult follower with its own hut. It returns null if the cap is reached or
    /// followerDomain has no free hut tile; the tile is taken from the domain before spawning. An
    /// existing hut can be reused, as DeadFollower does when a child inherits its parent's home.
    /// </summary>
    public Follower BirthFollower(Tile speficiTile = null, Hut existingHut = null)
    {
        if (FollowerCapReached)
        {
            return null;
        }

        Tile followerTile = followerDomain.TakeFreeHutTile(speficiTile);

        if (followerTile == null)
        {
            return null;
        }

        // Samples the corner heights of tiles within radius 2 that lie within 2.8 units of the
        // tile centre; the hut is placed at the lowest of them so it does not hover on slopes.
        var satellites = IslandGetters.FilledCircle(island, followerTile, 2)
                                      .SelectMany(o => o.Edges())
                                      .Where(v => Vector3.Distance(v, followerTile.point) <= 2.8f);
        float minimumHeight = satellites.Min(v => v.y);

        Vector3 hutPosition = new Vector3(followerTile.point.x, minimumHeight, followerTile.point.z);

        Follower follower = PrefabHelper.Spawn<Follower>(map.followerPrefab, transform);
        Hut pHut = null;
        if (existingHut == null)
        {
            pHut = PrefabHelper.Spawn<Hut>(map.followerHutPrefab, hutPosition, Quaternion.identity, transform);
        }
        else
        {
            pHut = existingHut;
        }

        FollowerValues followerValues = Values.follower;
        // Added before Initialize runs, so the follower is already in the city list during its own
        // setup; the birth counter is pre-incremented, so the first follower is number 1.
        AddFollower(follower);

        map.followers.Add(follower);
        follower.Initialize(this, followerTile, pHut, map, cmdManager, feedbackControls, followerValues.foodBirthStart, followerValues.hunger, followerValues.hungerMax, ++numberOfBirthedFollowers, 0);
        fillerHuts.ActivateFillerHutGroupByParentTile(followerTile, true);
        pHut.Init();

        var assocs = AssociationList.Instance;
        assocs.AddBaseWord(Word.Young);
        assocs.AddTargetWord(Word.Young);

        assocs.AddBaseWord(Word.Birth);
        assocs.AddTargetWord(Word.Birth);

        return follower;
    }

    /// <summary>
    /// Sends a midwife to give birth at the parent's hut; it returns early if the parent already
    /// has its maximum number of children. The baby tile is taken now, so it is reserved while the
    /// midwife walks there.
    /// </summary>
    public void BirthFollowerToParent(Follower parent, bool ignoreBonus = false)
    {
        if (parent.children.Count >= parent.MaxChildrenCount) return;

        var midWifeFollower = PrefabHelper.Spawn<SimpleFollower>(Map.current.simpleFollowerPrefab, centerTile.point, Quaternion.identity, transform);

        midWifeFollower.Init(SimpleFollower.Model.Midwife, this, centerTile, island, Resource.Undefined, null, string.Empty);
        midWifeFollower.followerAnimation.SetCenter(Vector3.zero);

        // The action order is walk to the baby tile, wait, deliver the child, walk back to the
        // centre, then destroy the midwife.
        var order = Sylatro.Order.Create().SetAndClear(Task.Unassigned);
        var newBirthTile = parent.homeHut.TakeBabyTile();
        order.AddAction(Sylatro.Action.Create<WalkToTarget>().Set(0, target: newBirthTile));
        order.AddAction(Sylatro.Action.Create<Wait>().Set(false, 1));
        order.AddAction(Sylatro.Action.Create<DeliverChild>().Set(parent, newBirthTile, ignoreBonus));
        order.AddAction(Sylatro.Action.Create<WalkToTarget>().Set(0, target: centerTile));
        order.AddAction(Sylatro.Action.Create<DestroySelf>().Set(false));
        midWifeFollower.agent.AddOrder(order);
    }

    /// <summary>
    /// Exits at the first follower without a child; with no followers at all the check passes and
    /// the flags are set.
    /// </summary>
    public void AllFollowersHaveBabiesCheck()
    {
        foreach (var follower in followers)
        {
            if (follower.children.Count == 0)
            {
                return;
            }
        }

        DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.LatestManyBabiesCity, this.gameObject);
        TutorialFlags.Set(TutorialFlags.Flag.ManyBabies);
    }

    /// <summary>
    /// Turns a grown child into a full follower. It returns true when the child was handled and
    /// false to keep it waiting, as AddNewFollowers expects. A missing child follower returns true
    /// so it is dropped from the queue. A full city, a migrating child or a child of another city
    /// returns false.
    /// </summary>
    public bool DeliverFollower(ChildData child)
    {
        if (child.thisChildFollower == null)
        {
            Debug.LogError("Child follower is null");
            return true;
        }
        // Past this check child.myCity is this city, so the child.myCity calls below act on this
        // city.
        if (FollowerCapReached || child.migrating || (child.myCity != this))
        {
            return false;
        }

        var followerTile = followerDomain.TakeFreeHutTile(null);

        if (followerTile == null)
        {
            return false;
        }
        // Detaches the child from its parent and frees its baby tile before the new adult is
        // spawned.
        child.myParent.children.Remove(child);
        child.myParent.homeHut.ReturnBabyTile(child.myHomeTile);

        child.thisChildFollower.agent.CancelAllOrders();
        
        var hutTile = followerTile;

        child.myCity.BirthEvent();
        var map = Map.current;
        var cmdManager = map.cmdManager;
        Follower follower = PrefabHelper.Spawn<Follower>(map.followerPrefab, child.myCity.transform);
        Hut hut = PrefabHelper.Spawn<Hut>(map.followerHutPrefab, hutTile.point, Quaternion.identity, child.myCity.transform);

        //birth starting food is half of the parent's food, or the default food value
        float food = Values.follower.foodBirthStart;
        // The newborn takes half of the parent's food plus 0.01, which the parent pays: a parent
        // with 4 food gives (4 + 0.01) * 0.5 = 2.005.
        if (child.myParent != null)
        {
            food = (child.myParent.food + 0.01f) * 0.5f;
            child.myParent.SpendResource(Resource.Food, food, false, "MOVE IN PRESENT");
        }

        follower.Initialize(child.myCity, hutTile, hut, map, cmdManager, child.myCity.feedbackControls, food, follower.hunger, Values.follower.hungerMax, ++child.myCity.numberOfBirthedFollowers, child.myAge);
        // Starts the new follower at 70% of maximum stamina.
        follower.SetStamina(follower.MaxStamina * 0.7f);

        //set local needs to city needs
        foreach (Need n in System.Enum.GetValues(typeof(Need)))
        {
            // Unassigned and Count are enum sentinels, not real needs, so only real needs are
            // copied from the city average.
            if (n == Need.Unassigned || n == Need.Count) continue;

            follower.Needs.Set(n, child.myCity.Needs.Get(n));
        }

        child.myCity.fillerHuts.ActivateFillerHutGroupByParentTile(hutTile, true);

        child.myCity.AddFollower(follower);

        map.followers.Add(follower);

        hut.Init();

        child.myCity.ModifyNeed(Need.Safety, 1 * Values.follower.actionsNeedsMultiplier * Values.follower.noCmdsNeedsMultiplier);

        var bulletin = BulletinBoard.instance;
        bulletin.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Follower, KeyString.FromParams(KeyString.Key("BULLETIN_MSG_NEWFOLLOWER_TITLE")), KeyString.FromParams(KeyString.Text(follower.CurrentName), KeyString.Key("BULLETIN_MSG_NEWFOLLOWER_TEXT"), KeyString.Text(child.myCity.CityName), KeyString.Text(".")), bulletin.followerSprite, bulletin.followerSpriteSize, () => { follower.SelectAndSnapTo(); }, GlobalSFXStore.StoreUI.notificationNeutral, BulletinMessage.MsgType.NotImportant));

        // Removes the child once its adult replacement is set up and registered.
        child.Die();

        Statistics.GetInstance().followerBirths++;
        var assocs = AssociationList.Instance;
        assocs.AddBaseWord(Word.Young);

        return true;
    }

    /// <summary>
    /// Takes a baby tile from the parent's hut and spawns there.
    /// </summary>
    public ChildData SpawnChild(Follower parentFollower)
    {
        return SpawnChild(parentFollower, parentFollower.homeHut.TakeBabyTile());
    }

    public ChildData SpawnChild(Follower parentFollower, Tile babyTile)
    {
        // Turns the hut's right or left axis, chosen at random, towards the baby tile so the child
        // faces away from the hut.
        var rotation = Quaternion.FromToRotation(
            Random.Range(0, 2) == 0 ? parentFollower.homeHut.transform.right : -parentFollower.homeHut.transform.right,
            (babyTile.point - parentFollower.homeHut.centerTile.point).ToFlat().normalized);

        var followerChild = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, babyTile.point, rotation, parentFollower.homeCity.transform);

        followerChild.Init(SimpleFollower.Model.Child, parentFollower.homeCity, babyTile, island, Resource.Undefined, null, string.Empty);

        // The child visual gets an order to wait forever and cannot be selected; ChildData keeps
        // the link to the parent and baby tile until DeliverFollower promotes it.
        ChildData child = Memory.New<ChildData>();
        var order = Order.Create().SetAndClear(Task.Unassigned);
        order.AddAction(Sylatro.Action.Create<WaitForever>().Set(false));
        followerChild.CanBeSelected = false;
        followerChild.agent.AddOrder(order);

        child.InitializeData(parentFollower, followerChild, babyTile);
        child.ChangeModelTier(0, true);

        ++Statistics.GetInstance()._cribBirths;

        EventManager.Invoke(GameEvents.BirthEvent.Follower(child));
        TaskData.Instance.OnBabyBorn(this);

        // Births are counted only after the city has been renamed, and the map is told of each
        // one.
        if (beenRenamed)
        {
            ++birthsSinceRename;
            map.OnBirthByRenamedCity ();
        }

        return child;
    }

    /// <summary>
    /// Handles the whole death of a follower: death hut, thoughts, need snapshot, list removal, and
    /// either an heir or cleanup of the home. Because the scan runs backwards, ownChildIndex ends
    /// on the lowest index of a child at or past move-out age.
    /// </summary>
    public void DeadFollower(Follower follower)
    {
        if (follower == null) { return; }

        bool ownChildAvailable = false;
        int ownChildIndex = 0;
        for (int i = follower.children.Count - 1; i >= 0; --i)
            if (follower.children[i].myAge >= follower.homeCity.GetChildMoveOutAge)
            {
                ownChildAvailable = true;
                ownChildIndex = i;
            }

        if (follower.homeTile == null)
        {
            Debug.LogError("HomeTile is null when creating Death Hut");
        }
        var deathHut = PrefabHelper.Spawn<DeathHut>(map.deathHutPrefab, follower.homeTile.point, Quaternion.identity, map.deathHutFolder);

        deathHut.Initialize(this, follower.homeTile, follower.causeOfDeath, Values.map.deathHutDuration, follower.transform.position, follower.CurrentName, follower.Killer != null ? follower.Killer.CurrentName : null, ownChildAvailable);
        deathHuts.Add(deathHut);

        if (follower.causeOfDeath == CauseOfDeath.Cannibalized)
            TutorialFlags.Set(TutorialFlags.Flag.FollowerCannibalized);

        if ((follower.causeOfDeath == CauseOfDeath.KilledByLion) || (follower.causeOfDeath == CauseOfDeath.KilledByHyena) || 
            (follower.causeOfDeath == CauseOfDeath.KilledByHippo))
            TutorialFlags.Set(TutorialFlags.Flag.FollowerDiedByAnimal);

        // Raised when the last remaining follower falls in war.
        if (followers.Count == 1 && follower.causeOfDeath == CauseOfDeath.KilledByWar)
        {
            EventManager.Invoke(GameEvents.CityEvent.RaizedByWar());
        }

        switch (follower.causeOfDeath)
        {
            case CauseOfDeath.NoFood:
                follower.homeCity.cProps.cityThoughts.TriggerThoughtInAllFollowers(ThoughtTrigger.SadNeighbourDeathStarved, false, new Thought.ArgumentTarget(follower));
                break;
            case CauseOfDeath.Cannibalized:
                follower.homeCity.cProps.cityThoughts.TriggerThoughtInAllFollowers(ThoughtTrigger.SadNeighbourDeathCannibalized, false, new Thought.ArgumentTarget(follower));
                break;
            case CauseOfDeath.KilledByLion:
                follower.homeCity.cProps.cityThoughts.TriggerThoughtInAllFollowers(ThoughtTrigger.SadNeighbourDeathLion, false, new Thought.ArgumentTarget(follower));
                break;
            case CauseOfDeath.KilledByHyena:
                follower.homeCity.cProps.cityThoughts.TriggerThoughtInAllFollowers(ThoughtTrigger.SadNeighbourDeathHyena, false, new Thought.ArgumentTarget(follower));
                break;
            case CauseOfDeath.KilledByHippo:
                follower.homeCity.cProps.cityThoughts.TriggerThoughtInAllFollowers(ThoughtTrigger.SadNeighbourDeathHippo, false, new Thought.ArgumentTarget(follower));
                break;
            case CauseOfDeath.KilledByFollower:
                follower.homeCity.cProps.cityThoughts.TriggerThoughtInAllFollowers(ThoughtTrigger.SadNeighbourDeathMurdered, false, new Thought.ArgumentTarget(follower));
                break;
            case CauseOfDeath.KilledByWar:
                follower.homeCity.cProps.cityThoughts.TriggerThoughtInAllFollowers(ThoughtTrigger.SadNeighbourDeathWar, false, new Thought.ArgumentTarget(follower));
                break;
        }

        if (follower.IsApplicable(Word.Old))
        {
            TutorialFlags.Clear(TutorialFlags.Flag.OldFollower);
        }

        follower.Die();
        OnFollowerDied(follower);

        // These needs are read from the city average while the dying follower is still counted;
        // each remaining follower is later set to those values.
        var deathNeeds = new[] {
            Need.Sustenance,
            Need.Offspring,
            Need.Fellowship,
            Need.Surplus,
            Need.Esteem,
            Need.Safety
        };

        var needLevels = Smooth.Pools.DictionaryPool<Need, float>.Instance.Borrow();
        foreach (var needType in deathNeeds)
        {
            needLevels.Add(needType, Needs.Get(needType).Value);
        }

        // Needs is recomputed from followers on every read, so the snapshot must be taken before
        // this removal.
        RemoveFollower(follower);

        map.followers.Remove(follower);

        if (follower.causeOfDeath == CauseOfDeath.NoFood)
        {
            ModifyNeed(Need.Sustenance, -1f);
        }

        // The oldest eligible child at the lowest index takes over the parent's tile and hut as a
        // new follower and inherits the remaining siblings as its own children.
        if (ownChildAvailable)
        {
            follower.children[ownChildIndex].Die();
            Follower newFollower = BirthFollower(follower.homeTile, follower.homeHut);
            newFollower.children = follower.children;

            foreach (var child in newFollower.children)
            {
                child.SetParent(newFollower);
            }
        }
        else
        {
            // With no heir, the home's filler huts are hidden, all children die and the hut is
            // destroyed.
            fillerHuts.ActivateFillerHutGroupByParentTile(follower.homeTile, false);
            for (int i = follower.children.Count - 1; i >= 0; i--)
            {
                follower.children[i].Die();
            }

            if (follower.homeHut != null)
            {
                Object.Destroy(follower.homeHut.gameObject);
            }
        }

        // The Follower component goes at once, while the GameObject stays for deathDestroyDelay,
        // so the death can still be shown.
        Object.Destroy(follower); // Kill follower
        Object.Destroy(follower.gameObject, follower.deathDestroyDelay);

        // Warns when the whole map is down to exactly two followers, at most once every 300
        // seconds across all cities.
        float timeSinceLastWarning = (Time.time - _lastTimeFewFollowersLeft);
        if (map.followers.Count == 2 && timeSinceLastWarning > 300.0f)
        {
            BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Follower, KeyString.FromParams(KeyString.Key("BULLETIN_MSG_FOLLOWERLEFTWARNING_TITLE")), KeyString.FromParams(KeyString.Key("BULLETIN_MSG_FOLLOWERLEFTWARNING_TEXT1"), 
                KeyString.Text(map.followers.Count.ToString()), KeyString.Key("BULLETIN_MSG_FOLLOWERLEFTWARNING_TEXT2")),
            BulletinBoard.instance.followerSprite, BulletinBoard.instance.followerSpriteSize, () => { SelectAndSnapTo(); }, GlobalSFXStore.StoreUI.notificationNegative, BulletinMessage.MsgType.ImportantFewFollowersLeft));
            _lastTimeFewFollowersLeft = Time.time;
        }

        foreach (var otherFollower in followers)
        {
            foreach (var needType in deathNeeds)
            {
                otherFollower.SetNeed(needType, needLevels[needType]);
            }
        }

        Smooth.Pools.DictionaryPool<Need, float>.Instance.Release(needLevels);
    }

    /// <summary>
    /// Adds matching followers to the caller's list, skipping any already there, so repeated calls
    /// over several cities do not duplicate entries.
    /// </summary>
    public void AddFollowersWithProperty(List<Follower> result, Word property)
    {
        for (int iCount = followers.Count, i = 0; i < iCount; ++i)
        {
            if (followers[i].IsApplicable(property) && result.Contains(followers[i]) == false)
            {
                result.Add(followers[i]);
            }
        }
    }

    public bool IsAffectedByCommandmentWord(Word word)
    {
        foreach (var follower in followers)
        {
            if (follower.IsApplicable(word))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsApplicable(CommandmentFoundation foundation)
    {
        return IsApplicable(foundation.condition);
    }

    /// <summary>
    /// Decides whether a commandment word applies to the city as a whole. Words with no case log a
    /// warning and count as applicable.
    /// </summary>
    public bool IsApplicable(Word property)
    {
        var mapValues = Values.map;
        var commandmentValues = Values.commandment;

        switch (property)
        {
            case Word.Unassigned:
                return true;

            // Biome and resource words apply if any follower matches or the centre tile itself is
            // relevant.
            case Word.Desert:
            case Word.Savannah:
            case Word.Jungle:
            case Word.Gems:
            case Word.Gold:
            case Word.Volcanic:
            case Word.Obsidian:
            case Word.Metals:
                return followers.Any(f => f.IsApplicable(property)) || centerTile.WordRelevance(property);

            // Uses the farms inside the city's influence, not cityFarms.
            case Word.Farm:
                if (influence.farms.Count >= commandmentValues.buildingsRequiredForCheck)
                {
                    return true;
                }
                return false;

            // Needs a strict majority of followers: 4 of 6 applies, while 3 of 6 does not.
            case Word.Overfed:
            case Word.Hungry:
            case Word.Young:
            case Word.Old:
            case Word.Socialise:
            case Word.MiddleAged:
                int hasCount = 0;
                int dontHaveCount = 0;
                for (int iCount = followers.Count, i = 0; i < iCount; ++i)
                {
                    if (followers[i].IsApplicable(property))
                    {
                        ++hasCount;
                    }
                    else
                    {
                        ++dontHaveCount;
                    }
                }
                return (hasCount > dontHaveCount);

            case Word.Birth:
                for (int iCount = followers.Count, i = 0; i < iCount; ++i)
                {
                    if (followers[i].children.Count > 0)
                    {
                        return true;
                    }
                }
                return false;

            case Word.Death:
                for (int iCount = followers.Count, i = 0; i < iCount; ++i)
                {
                    var follower = followers[i];
                    if (follower.isCloseToDeath)
                    {
                        return true;
                    }
                }
                return false;

            case Word.Ostrich:
            case Word.Lion:
            case Word.Antelope:
            case Word.Hyena:
            case Word.Hippo:
                for (int iCount = followers.Count, i = 0; i < iCount; ++i)
                {
                    var follower = followers[i];
                    if (follower.IsApplicable(property))
                    {
                        return true;
                    }
                }
                return false;

            case Word.Fish:
                for (int i = 0; i < followers.Count; ++i)
                {
                    var follower = followers[i];
                    if (follower.IsApplicable(property))
                    {
                        return true;
                    }
                }
                return false;

            case Word.Ocean:
            case Word.Coast:
                return HasHarbor;

            case Word.Berries:
                foreach (var follower in followers)
                {
                    if (follower.IsApplicable(property))
                    {
                        return true;
                    }
                }
                return false;
        }
        Debug.LogWarningFormat(this, "{0} is not implemented in IsApplicable", property);
        return true;
    }

    /// <summary>
    /// Biome types need more city tiles of that type than of any other: 6 desert out of 10 applies,
    /// 5 of 10 does not. Mountain and ocean count tiles within the city boundary plus the check
    /// radius. Ocean needs only half the required count, rounded down by integer division.
    /// </summary>
    public bool IsCloseTo(Tile.Type property)
    {
        var mapValues = Values.map;
        var commandmentValues = Values.commandment;

        switch (property)
        {
            case Tile.Type.Desert:
            case Tile.Type.Savannah:
            case Tile.Type.DryJungle:
                int matchingTiles = 0;
                int otherTiles = 0;
                var propType = property;

                for (int count = tiles.Count, i = 0; i < count; ++i)
                {
                    var tile = tiles[i];
                    if (tile.type == propType)
                    {
                        ++matchingTiles;
                    }
                    else
                    {
                        ++otherTiles;
                    }
                }
                return (matchingTiles > otherTiles);
            // MountainEdge tiles count as mountain here.
            case Tile.Type.Mountain:
                int mountainTiles = 0;

                int radius = mapValues.cityBoundariesCircle + commandmentValues.cityRadiusForCheck;

                var result = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
                IslandGetters.GetFilledCircle(island, result, centerTile.x, centerTile.y, radius);

                int resultCount = result.Count;
                for (int iResult = 0; iResult < resultCount; iResult++)
                {
                    if (result[iResult].type == Tile.Type.Mountain || result[iResult].type == Tile.Type.MountainEdge)
                        mountainTiles++;
                }
                Smooth.Pools.ListPool<Tile>.Instance.Release(result);

                if (mountainTiles >= commandmentValues.propertyRequiredForCheck) { return true; }

                return false;
            // Tiles below sea level count as ocean: with propertyRequiredForCheck at 5, two such
            // tiles are enough.
            case Tile.Type.Ocean:
                int ocean = 0;
                int radius2 = mapValues.cityBoundariesCircle + commandmentValues.cityRadiusForCheck;

                var result2 = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
                IslandGetters.GetFilledCircle(island, result2, centerTile.x, centerTile.y, radius2);

                int result2Count = result2.Count;
                for (int iResult = 0; iResult < result2Count; iResult++)
                {
                    if (result2[iResult].height == Tile.Height.BelowSea)
                        ocean++;
                }
                Smooth.Pools.ListPool<Tile>.Instance.Release(result2);
                if (ocean >= (commandmentValues.propertyRequiredForCheck / 2)) { return true; }

                return false;
            default:
                Debug.LogWarningFormat(this, "{0} is not implemented in IsCloseTo", property);
                return true;
        }
    }

    /// <summary>
    /// River and Lake count tiles in the same circle that carry the asked flag, and like ocean they
    /// need half the required count; other flags log a warning and return true.
    /// </summary>
    public bool IsCloseTo(Tile.Flag property)
    {
        var mapValues = Values.map;
        var commandmentValues = Values.commandment;

        switch (property)
        {
            case Tile.Flag.River:
            case Tile.Flag.Lake:
            int lakes = 0;
            int radius = mapValues.cityBoundariesCircle + commandmentValues.cityRadiusForCheck;

            var result = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
            IslandGetters.GetFilledCircle(island, result, centerTile.x, centerTile.y, radius);

            for (int iResult = 0, totalCount = result.Count; iResult < totalCount; iResult++)
                if (result[iResult].HasFlagAll(property)) { ++lakes; }

            Smooth.Pools.ListPool<Tile>.Instance.Release(result);

            if (lakes >= (commandmentValues.propertyRequiredForCheck / 2)) { return true; }

            return false;
            default:
                Debug.LogWarningFormat(this, "{0} is not implemented in IsCloseTo", property);
                return true;
        }
    }

    /// <summary>
    /// Animal words ask the map whether that animal type is in range of the centre tile; metals and
    /// gems count ore deposits whose centre tile lies in the check circle.
    /// </summary>
    public bool IsCloseTo(Word property)
    {
        var mapValues = Values.map;
        var commandmentValues = Values.commandment;

        switch (property)
        {
            case Word.Unassigned:
                return true;

            case Word.Antelope:
            case Word.Lion:
            case Word.Ostrich:
            case Word.Hyena:
            case Word.Hippo:
                return map.TileInRangeOfAnimalTypeByWord(centerTile, property);

            // Compares every circle tile with every metal ore, so the cost grows with circle size
            // times ore count.
            case Word.Metals:
                int metal = 0;
                int radius = mapValues.cityBoundariesCircle + commandmentValues.cityRadiusForCheck;

                var result = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
                IslandGetters.GetFilledCircle(island, result, centerTile.x, centerTile.y, radius);

                var resultCount = result.Count;
                var metalOreCount = map.metalOres.Count;
                for (int iResult = 0; iResult < resultCount; iResult++)
                {
                    var t = result[iResult];
                    for (int i = 0; i < metalOreCount; i++)
                    {
                        var ore = map.metalOres[i];
                        if (ore.centerTile == t)
                        {
                            ++metal;
                        }
                    }
                }
                Smooth.Pools.ListPool<Tile>.Instance.Release(result);

                if (metal >= commandmentValues.propertyRequiredForCheck) { return true; }

                return false;
            case Word.Gems:
                int gems = 0;
                int radius1 = mapValues.cityBoundariesCircle + commandmentValues.cityRadiusForCheck;

                var result1 = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
                IslandGetters.GetFilledCircle(island, result1, centerTile.x, centerTile.y, radius1);

                for (int iResult = 0; iResult < result1.Count; iResult++)
                {
                    var t = result1[iResult];
                    for (int i = 0; i < map.gemOres.Count; i++)
                    {
                        var ore = map.gemOres[i];
                        if (ore.centerTile == t)
                        {
                            ++gems;
                        }
                    }
                }
                Smooth.Pools.ListPool<Tile>.Instance.Release(result1);

                if (gems >= commandmentValues.propertyRequiredForCheck) { return true; }

                return false;
            default:
                Debug.LogWarningFormat(this, "{0} is not implemented in IsCloseTo", property);
                return true;
        }
    }
    #region RiteTiles
    /// <summary>
    /// Chooses two rite sites on the ring just outside the city boundary, keeping only land tiles
    /// that are not mountain height and hold no ore. The social site is then drawn from the ring
    /// tiles farther than the boundary radius plus one from the first site, so the two are kept
    /// apart. Both areas are flagged as city tiles and registered as obstructions.
    /// </summary>
    private void SetRiteTiles()
    {
        var mapValues = Values.map;

        var centerOuterRiteTiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
        // Radius cityBoundariesCircle + 1 places both rite centres one tile past the city
        // boundary.
        IslandGetters.GetCircle(island, centerOuterRiteTiles, centerTile.x, centerTile.y, mapValues.cityBoundariesCircle + 1);
        centerOuterRiteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        var centerOuterRiteTile = centerOuterRiteTiles.Random().value;

        this.riteCenterTile = centerOuterRiteTile;
        IslandGetters.GetCircle(island, riteTiles, centerOuterRiteTile.x, centerOuterRiteTile.y, 1);
        riteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        riteTiles.Shuffle();

        // Iterates backwards so RemoveAt does not skip the next candidate.
        for (int i = centerOuterRiteTiles.Count - 1; i >= 0; --i)
        {
            var otherCenterRiteTile = centerOuterRiteTiles[i];
            if (centerOuterRiteTile.RealDistance(otherCenterRiteTile) <= (mapValues.cityBoundariesCircle + 1))
            {
                centerOuterRiteTiles.RemoveAt(i);
            }
        }
        var socialRiteCenterTile = centerOuterRiteTiles[Random.Range(0, centerOuterRiteTiles.Count)];
        Smooth.Pools.ListPool<Tile>.Instance.Release(centerOuterRiteTiles);
        this.socialRiteCenterTile = socialRiteCenterTile;
        IslandGetters.GetCircle(island, socialRiteTiles, socialRiteCenterTile.x, socialRiteCenterTile.y, 1);
        socialRiteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        socialRiteTiles.Shuffle();

        // Widens the rite area to a filled radius-2 circle, filters it the same way, and flags the
        // tiles so RemoveCity can clear them later.
        IslandGetters.GetFilledCircle(island, riteTiles, centerOuterRiteTile.x, centerOuterRiteTile.y, 2);
        riteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        for (int i = 0, riteTilesCount = riteTiles.Count; i < riteTilesCount; i++)
        {
            var t = riteTiles[i];
            t.SetFlag(Tile.Flag.City);
            island.SetDirty(t, Island.DirtyMode.All);
        }

        IslandGetters.GetFilledCircle(island, socialRiteTiles, socialRiteCenterTile.x, socialRiteCenterTile.y, 2);
        socialRiteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        for (int i = 0, socialRiteTilesCount = socialRiteTiles.Count; i < socialRiteTilesCount; i++)
        {
            var t = socialRiteTiles[i];
            t.SetFlag(Tile.Flag.City);
            island.SetDirty(t, Island.DirtyMode.All);
        }

        // Registers both rite areas as obstructions; RemoveCity clears them again through
        // ClearAllObstructions.
        obstructions.AddObstructionTiles(riteTiles);
        obstructions.AddObstructionTiles(socialRiteTiles);
    }
    #endregion

    /// <summary>
    /// Feeds each age-based tracker its current city-average need; esteem is updated per time unit
    /// in TimeUnitUpdate instead.
    /// </summary>
    private void UpdateFrustrations()
    {
        safetyFrustration.AgeUpdate(Needs.safety);
        fellowshipFrustration.AgeUpdate(Needs.social);
        abundanceFrustration.AgeUpdate(Needs.abundance);
    }

    /// <summary>
    /// When fellowship frustration is allowed, a heckler goes to a random city on the same island
    /// whose opinion of this city is not Hate, and the frustration is reset. With no such city
    /// nothing is reset, so the check repeats next age.
    /// </summary>
    private void CheckCityLevelFrustrations()
    {
        if (IsFrustrationAllowed(Need.Fellowship))
        {
            var city = default(City);
            var handledCities = Smooth.Pools.ListPool<City>.Instance.Borrow();
            foreach (City otherCity in map.cities)
            {
                if (otherCity == this) { continue; }
                var opinion = otherCity.cityRelations.GetOpinionByCity(this);

                if ((opinion != null) && island == otherCity.island && opinion.GetCurrentFeeling() != CityFeelings.Hate)
                {
                    handledCities.Add(otherCity);
                }
            }

            if (handledCities.Count > 0)
            {
                city = handledCities.Random().value;
            }
            Smooth.Pools.ListPool<City>.Instance.Release(handledCities);

            if (city != null)
            {
                cProps.diplomacy.SendHeckler(city);
                fellowshipFrustration.ResetFrustration();
            }
        }
    }

    private void OnFrustrationStarted(Need need)
    {
        Statistics.GetInstance().CalculateFrustrationPoints(need);
    }

    /// <summary>
    /// A sated frustration rewards every follower with that need's satisfaction value.
    /// </summary>
    private void OnFrustrationSated(Need need)
    {
        ModifyNeed(need, Values.follower.GetNeedsSatisfaction(need));
    }

    /// <summary>
    /// The need must first reach its frustrated threshold. Esteem then always qualifies, while the
    /// other three depend on their tracker's cooldown. Any other need throws, so callers must pass
    /// only these four.
    /// </summary>
    public bool IsFrustrationAllowed(Need needType)
    {
        var need = Needs.Get(needType);
        if (need.FrustratedThresholdReached == false) { return false; }

        switch (needType)
        {
            case Need.Esteem:
                return true;
            case Need.Safety:
                return safetyFrustration.FrustrationAllowed;
            case Need.Fellowship:
                return fellowshipFrustration.FrustrationAllowed;
            case Need.Surplus:
                return abundanceFrustration.FrustrationAllowed;
            default:
                throw new NotImplementedException(string.Format("Frustration for {0} not implemented.", needType));
        }
    }

    #region Hut Construction

    /// <summary>
    /// Completes the current construction site and raises the cap by one. Another site is spawned
    /// while the cap is below the map limit, otherwise FullyExpanded is raised. Going from the
    /// starting 3 to 4 raises BuildFirstDistrict.
    /// </summary>
    public void BuildNewHut()
    {
        followerDomain.ReleaseConstructionTile();

        RemoveConstructionSite();

        ++followerCap;

        if (followerCap < Values.map.followerCap)
        {
            SpawnNewHutConstructionSite();
        }
        else
        {
            EventManager.Invoke(GameEvents.CityEvent.FullyExpanded());
        }

        if (FollowerCap == 4)
        {
            EventManager.Invoke(GameEvents.CityEvent.BuildFirstDistrict());
        }
    }

    /// <summary>
    /// Claims the next hut tile from followerDomain, spawns a site on it, and gives the site the
    /// current hut index so it can show that hut's requirements.
    /// </summary>
    private void SpawnNewHutConstructionSite()
    {
        Tile hutToBuildTile = followerDomain.ClaimConstructionHutTile();

        hutConstructionSite = PrefabHelper.Spawn<ConstructionSite>(map.constructionSitePrefab, map.constructionSiteFolder);
        hutConstructionSite.Initialize(hutToBuildTile.centerTile, ConstructionSite.Type.Hut, Option.Create(this), true);
        hutConstructionSite.SetConstructionHutData(currentHutToUnlockIndex, this);
        hutConstructionSite.AddDefaultDecorationTiles(island);
        hutConstructionSite.Decorate(10);

        if (followerCap > 3)
        {
            TutorialFlags.Set(TutorialFlags.Flag.DistrictBuildingConstructed);
        }
    }

    public void RemoveConstructionSite()
    {
        hutConstructionSite.RemoveAllDecorations();
        Object.Destroy(hutConstructionSite);
    }

    #endregion

    #region War
    /// <summary>
    /// A won war raises safety and esteem for every follower by one.
    /// </summary>
    public void WarWasWon()
    {
        ModifyNeed(Need.Safety, 1f);
        ModifyNeed(Need.Esteem, 1f);
        cityLeaderAnimator.Success();
        DiplomacyWarRatio -= 2;
    }

    public void WarWasLost()
    {
        ModifyNeed(Need.Safety, -1f);
        ModifyNeed(Need.Esteem, -1f);
        cityLeaderAnimator.Defeat();
        DiplomacyWarRatio += 1;
    }
    #endregion

    #region Death
    /// <summary>
    /// Reverses the visible parts of razing: huts reappear, the harbour works again and relations
    /// with all existing cities are restored. The trade deals removed when the city was razed are
    /// not restored here.
    /// </summary>
    public void UnrazeCity()
    {
        isRazed = false;
        razeDespawnTimer = 0;

        fillerHuts.HideAllHuts(false);

        HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCity(HistoryEvents.EventType.CityRebuilt, this));

        if (HasHarbor)
        {
            harbour.SetUsable(true);
            GetComponent<AudioSource>().Play();
        }

        cityRelations.AddAllExistingCitiesToRelationsList();

        BulletinBoard.instance.AddMessage(new BulletinMessage(	  BulletinMessage.MessageCategory.City,
                                                                  KeyString.FromParams(KeyString.Key("BULLETIN_MSG_CITYUNRAZED_TITLE")), 
                                                                  KeyString.FromParams( KeyString.Text(CityName), KeyString.Key("BULLETIN_MSG_CITYUNRAZED_TEXT")),
                                                                  citySymbolSprite, BulletinBoard.instance.citySymbolSpriteSize, 
                                                                  () => { SelectAndSnapTo(); },
                                                                  GlobalSFXStore.StoreUI.notificationNeutral, BulletinMessage.MsgType.NotImportant));
    }

    //Set the city model to razed state, set tiles to unclaimed and remove buildings.
    public void RazeCity()
    {
        // Tears the city's links down in order: wars are cancelled, then trade relation lines and
        // other cities' deals naming this city are removed. Opinions are cleared next, then this
        // city's trade followers are sent home. Only then is the city marked razed and its trades
        // removed.
        DrawTradeRelationsLine tradeRelations = DrawTradeRelationsLine.instance;

        //remove all wars this city is participating in
        cProps.diplomacy.CancelParticipatingWars(true);

        //Update relation lines in trade relations
        for (int i = 0; i < tradeRelations.allRelationLines.Count; ++i)
        {
            // Decrementing i after RemoveAt makes the next pass recheck the element that shifted
            // into this slot.
            RelationsLine rl = tradeRelations.allRelationLines[i];
            if (rl.city == this || rl.otherCity == this)
            {
                tradeRelations.allRelationLines.RemoveAt(i);
                Destroy(rl);
                --i;
            }
        }

        //for each city alive
        //  for each trade partner
        //   set to none
        foreach (CityOpinion opinion in cityRelations.opinionsOfOthers.Values)
        {
            // Other cities' deals with this city are removed before each of those cities forgets
            // this one.
            for (int i = 0; i < opinion.theirCity.cProps.trade.activeTradeDeals.Count; ++i)
            {
                TradeDeal tradeDeal = opinion.theirCity.cProps.trade.activeTradeDeals[i];
                if (tradeDeal.tradeCityA == this || tradeDeal.tradeCityB == this)
                {
                    opinion.theirCity.cProps.trade.activeTradeDeals.RemoveAt(i);
                    --i;
                }
            }
            opinion.theirCity.cityRelations.RemoveCityFromRelationsList(this);
        }

        cityRelations.opinionsOfOthers.Clear();

        //for each trade partner
        //  send trade simplefollowers back home
        //  remove from simpleFollowersTrade
        //  remove from collectingTradeResources and receivedTradeResources queues

        for (int i = 0; i < cProps.trade.activeTradeDeals.Count; ++i)
        {
            TradeDeal deal = cProps.trade.activeTradeDeals[i];
            if (deal == null)
            {
                Debug.LogWarning("trade deal is null");
                continue;
            }

            //  send trade simplefollowers back home
            //  remove from simpleFollowersTrade
            //  remove from collectingTradeResources and receivedTradeResources queues
            deal.SendAllSimpleFollowersHome(false);
        }
        // Set only after the relation cleanup, so other systems see a razed city with no remaining
        // links.
        isRazed = true;

        fillerHuts.HideAllHuts(true);

        cProps.trade.RemoveAllTrades();

        HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCity(HistoryEvents.EventType.CityRazed, this));

        EventManager.Invoke(GameEvents.CityEvent.Razed(this));

        if (HasHarbor)
        {
            harbour.SetUsable(false);
            GetComponent<AudioSource>().Stop();
        }

        // Razing a newly founded city sets the migration timer of every city on the same island,
        // including this one, to its full cooldown, so those cities can move straight away.
        if (IsNewlyFoundedCity)
        {
            foreach (var city in map.cities)
            {
                if (city.island == this.island)
                {
                    city.ResetMigrationTimers(onlyCity: true);
                }
            }
        }

        TutorialFlags.Set(TutorialFlags.Flag.RazedCityExists);
        TutorialFlags.Clear(TutorialFlags.Flag.LandDiplomaticRelationExists);
    }

    /// <summary>
    /// Counts one step per call after razing; when the count reaches razeDespawnThreshold the city
    /// is removed. With a threshold of 10, the tenth call removes it.
    /// </summary>
    public void UpdateRazingOfCity()
    {
        if (isRazed == false) return;

        ++razeDespawnTimer;
        if (razeDespawnTimer >= Values.map.razeDespawnThreshold)
        {
            RemoveCity();
        }
    }

    /// <summary>
    /// Final removal: the City flag and claims are cleared on the rite, social rite and city tiles,
    /// those tiles are queued for refresh, and the map and minimap drop the city.
    /// </summary>
    public void RemoveCity()
    {
        //Remove all city to city connections regarding this city
        for (int i = 0, ii = map.cities.Count; i < ii; ++i)
        {
            cityRelations.RemoveCityFromRelationsList(map.cities[i]);
        }

        obstructions.ClearAllObstructions();

        TileHelpers.ClearFlagOnTiles(riteTiles, Tile.Flag.City);
        TileHelpers.ClaimTiles(riteTiles, false);
        island.SetDirty(riteTiles, Island.DirtyMode.All);

        TileHelpers.ClearFlagOnTiles(socialRiteTiles, Tile.Flag.City);
        TileHelpers.ClaimTiles(socialRiteTiles, false);
        island.SetDirty(socialRiteTiles, Island.DirtyMode.All);

        TileHelpers.ClearFlagOnTiles(tiles, Tile.Flag.City);
        TileHelpers.ClaimTiles(tiles, false);

        island.SetDirty(tiles, Island.DirtyMode.All);

        map.miniMapCamera.RemoveCitySymbol(this);
        map.RemoveCity(this);
    }
    #endregion

    #region Select
    //Selection of city
    public void SelectCity()
    {
        CheckFeedbackReference();
        if (!feedbackControls) { return; }

        feedbackControls.SelectCity(this, true);
    }
    /// <summary>
    /// Falls back to the CityCreator instance when the reference is missing.
    /// </summary>
    private void CheckFeedbackReference()
    {
        if (!feedbackControls)
        {
            feedbackControls = CityCreator.GetInstance().feedbackControls;
        }
    }
    public void SelectAndSnapTo()
    {
        SelectCity();
        centerTile.SnapTo();
    }

    /// <summary>
    /// Horizontal distance only, since ToFlat drops the height difference.
    /// </summary>
    public float GetDistanceToCity(City p_otherCity)
    {
        return (transform.position - p_otherCity.transform.position).ToFlat().magnitude;
    }

    #region Highlight

    /// <summary>
    /// Reasons a city can be highlighted for; the highlight stays on while at least one reason is
    /// registered.
    /// </summary>
    public enum HighlightedBy
    {
        Tutorial, CommandmentTablet, OneShotPopup, SimpleFollowerPopup, Selection,
    }

    private List<HighlightedBy> highlightedByObjects;
    /// <summary>
    /// Adding a reason already present changes nothing, and removing the last one hides the
    /// highlight. The selection sound plays only when Selection turns the highlight on from hidden.
    /// The border's visibility then follows the highlight's.
    /// </summary>
    public void HighlightCity(HighlightedBy highlightingObject, bool highlight = true)
    {
        if (cityHighlightObject == null)
        {
            Debug.LogError("City Highlight object was null.", this);
            return;
        }

        if (highlight == false)
        {
            highlightedByObjects.Remove(highlightingObject);
            if ((highlightedByObjects.Count == 0) && (cityHighlightObject != null))
            {
                cityHighlightObject.SetActive(false);
            }
        }
        else
        {
            if (highlightedByObjects.Contains(highlightingObject) == false)
            {
                highlightedByObjects.Add(highlightingObject);
                if ((highlightingObject == HighlightedBy.Selection) &&
                    highlight &&
                    (cityHighlightObject.activeInHierarchy == false))
                {
                    SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.selectCity);
                }
                cityHighlightObject.SetActive(highlight);
            }
        }

        borderRenderer.enabled = cityHighlightObject.activeInHierarchy;
    }

    #endregion

    private void SetCitySymbol(Sprite sprite)
    {
        citySymbolSprite = sprite;
    }

    /// <summary>
    /// Counts followers' hut biomes, with dry jungle counted as jungle. Savannah wins ties, then
    /// jungle beats desert, so a city with no followers reports Savannah.
    /// </summary>
    public Word GetProminentBiome()
    {
        int sav = 0;
        int jungle = 0;
        int desert = 0;
        for (int i = 0; i < followers.Count; ++i)
        {
            Hut hut = followers[i].homeHut;
            if (hut.centerTile.type == Tile.Type.Savannah)
            {
                ++sav;
            }

            if (hut.centerTile.type == Tile.Type.DryJungle || hut.centerTile.type == Tile.Type.Jungle)
            {
                ++jungle;
            }

            if (hut.centerTile.type == Tile.Type.Desert)
            {
                ++desert;
            }
        }

        return ((sav >= jungle && sav >= desert) ? Word.Savannah : jungle >= desert ? Word.Jungle : Word.Desert);
    }

    public override string ToString()
    {
        return gameObject.name;
    }
    #endregion

    #region CityRename
    /// <summary>
    /// Appends the readable name to the GameObject name, keeping the "City n" prefix set in
    /// Initialize.
    /// </summary>
    public void SetCityName(string firstKey, string secondKey)
    {
        cityNameFirstLocalizationKey = firstKey;
        cityNameSecondLocalizationKey = secondKey;
        this.name = this.name + " (" + CityName + ")";
    }

    public string GetDefaultCityName() { return LocalizationUtility.GetTextValue(cityNameFirstLocalizationKey) + " " + LocalizationUtility.GetTextValue(cityNameSecondLocalizationKey); }

    public static bool IsValidUnrazedCity(City p_city) { return p_city && (p_city.isRazed == false); }

    public readonly Func<string, string> CityNameFormat = StringExtension.ToCapitalizedWords;

    /// <summary>
    /// Until the player renames the city, the name is rebuilt from the localization keys on every
    /// read, so it follows the current language. After a rename the stored name is returned.
    /// </summary>
    public string CityName
    {
        get
        {
            if (isCityNameDirty == false)
            {
                cityName = CityNameFormat(GetDefaultCityName());
            }

            return cityName;
        }
        set
        {
            string newName = CityNameFormat(value);
            // Comparison happens after formatting, so assigning a name that only differs in
            // capitalisation does nothing.
            if (newName != cityName)
            {
                string oldName = cityName;
                cityName = newName;
                isCityNameDirty = true;
                OnCityNameChanged(newName);

                EventManager.Invoke(GameEvents.CityEvent.Renamed(this));
                HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCityRenamed(oldName, newName));

                TutorialFlags.Set(TutorialFlags.Flag.HasRenamedCity);
                AnalyticHelper.RenameCity();

                beenRenamed = true;
            }
        }
    }
    #endregion

    #region Farms
    public void AddFarm(Farm farm)
    {
        cityFarms.Add(farm);
    }

    public void RemoveFarm(Farm farm)
    {
        cityFarms.Remove(farm);
    }

    /// <summary>
    /// Sums available work over the farms and drops destroyed ones as it goes; the i-- after
    /// RemoveAt makes the loop recheck the element that moved into that slot.
    /// </summary>
    public int GetAvailableFarmwork()
    {
        int availableWork = 0;
        for (int i = 0; i < cityFarms.Count; ++i)
        {
            if (cityFarms[i] == null)
            {
                cityFarms.RemoveAt(i--);
            }
            else
            {
                availableWork += cityFarms[i].availableWorkTime;
            }
        }
        return availableWork;
    }
    #endregion

    /// <summary>
    /// Warns only when exactly two followers remain and none of their children can move out yet.
    /// </summary>
    public void CheckLowPop()
    {
        int grownChildren = 0;
        foreach (var follower in followers)
        {
            foreach (var child in follower.children)
            {
                if (child.CanMoveOut)
                {
                    ++grownChildren;
                }
            }
        }

        if (grownChildren == 0 && followers.Count == 2)
        {
            BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.City,
                                                                  KeyString.FromParams(KeyString.Key("BULLETIN_MSG_CITYLOWPOP_TITLE")),
                                                                  KeyString.FromParams(KeyString.Key("BULLETIN_MSG_CITYLOWPOP_TEXT"), KeyString.Text(CityName), KeyString.Text(".")),
                                                                  citySymbolSprite, BulletinBoard.instance.citySymbolSpriteSize,
                                                                  () => { SelectAndSnapTo(); },
                                                                  GlobalSFXStore.StoreUI.notificationNegative, BulletinMessage.MsgType.NotImportant));
        }
    }

    public float CurrentFaith { get { return cProps.faith.CurrentFaithUnits; } }

    /// <summary>
    /// Divides the current faith by the width of the faith range: with limits -100 and 100 the
    /// width is 200, so 50 faith gives 0.25.
    /// </summary>
    public Float01 CurrentFaith01
    {
        get { return (CurrentFaith / (Values.cityFaith.maximumFaithUnits - Values.cityFaith.minimumFaithUnits)).ToFloat01(); }
    }

    /// <summary>
    /// Returns a new two-element array holding the first and second key on each call.
    /// </summary>
    public string[] CityNameKeys
    {
        get
        {
            string[] keys = Memory.NewArray<string>(2);
            keys[0] = this.cityNameFirstLocalizationKey;
            keys[1] = this.cityNameSecondLocalizationKey;
            return keys;
        }
    }

    //---------------------
    //Warrior Community Sharing
    //---------------------
    public int WarriorCount
    {
        // Counts followers that can send a warrior right now.
        get
        {
            int count = 0;

            foreach (Follower follower in followers)
            {
                if (follower.CanSendWarrior)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Counts allied cities on the same island that have at least one warrior available; it counts
    /// cities, not warriors.
    /// </summary>
    public int PotentialAlliedWarriorCount
    {
        get
        {
            int count = 0;

            foreach (var relation in cityRelations.opinionsOfOthers)
            {
                if (relation.Value.areAllied == false)
                {
                    continue;
                }

                City ally = relation.Key;

                if (ally.island == island && ally.WarriorCount > 0)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// ActivateMoveCooldown sets the timer to zero and UpdateMoveCooldown raises it by one per time
    /// unit, so moving is possible again after cityMigrateCooldown units.
    /// </summary>
    public bool FollowersCanMove { get { return timeSinceMove >= Values.map.cityMigrateCooldown; } }

    public void ActivateMoveCooldown() { timeSinceMove = 0;}

    /// <summary>
    /// The border mesh was created at runtime by MarkInfluenceTiles, so it is destroyed here
    /// explicitly.
    /// </summary>
    private void OnDestroy ()
	{
        var meshFilter = borderRenderer.GetComponent<MeshFilter>();
        var mesh = meshFilter.sharedMesh;
        Destroy(mesh);
        meshFilter.sharedMesh = null;

        EventManager.Invoke(GameEvents.CityEvent.Removed(this));
    }

    /// <summary>
    /// Searches up to 40 rings outward from the city, each two tiles wide, for the centre of a
    /// circle of the given radius. Every tile in the circle must be unclaimed and buildable, and
    /// the centre must be reachable by path from the city centre. resultCenterTile stays null if
    /// nothing is found; on success areaTiles holds the chosen circle.
    /// </summary>
    public void FindBestBuildableTileCircle(out Tile resultCenterTile, List<Tile> areaTiles, int radius)
    {
        resultCenterTile = null;
        List<Tile> possibleCenterTiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();

        int minimumDistanceFromCenter = Values.map.cityBoundariesCircle;
        int maximumDistanceFromCenter = minimumDistanceFromCenter + 2;

        // The ring moves out one tile per pass; the loop condition ends the search once a centre
        // is found.
        for (int i = 0, _ = 40; resultCenterTile == null && i < _; ++i)
        {
            IslandGetters.GetDonut(island, possibleCenterTiles, centerTile.x, centerTile.y, minimumDistanceFromCenter + i, maximumDistanceFromCenter + i);
            for (int j = 0; j < possibleCenterTiles.Count; ++j)
            {
                if (!possibleCenterTiles[j].IsBuildable())
                {
                    possibleCenterTiles.RemoveAt(j--);
                }
            }

            // Caps the random sampling of each ring at 2000 iterations.
            LoopControl.StartupControl(2000);

            while (resultCenterTile == null && possibleCenterTiles.Count > 0)
            {
                if (LoopControl.CheckControl("City.FindBestBuildableTileCircle"))
                {
                    break;
                }

                Tile posCenterTile = possibleCenterTiles[Random.Range(0, possibleCenterTiles.Count)];

                if (posCenterTile != null)
                {
                    bool isFree = true;
                    areaTiles.Clear();
                    IslandGetters.GetFilledCircle(island, areaTiles, posCenterTile.x, posCenterTile.y, radius);
                    foreach (var aTile in areaTiles)
                    {
                        // One blocked tile rejects the whole candidate and removes it from the
                        // pool, so each candidate is tried at most once.
                        if (aTile.isClaimed || !aTile.IsBuildable())
                        {
                            isFree = false;
                            possibleCenterTiles.Remove(posCenterTile);
                            break;
                        }
                    }

                    if (isFree && island.IsPathPossible(centerTile, posCenterTile, false))
                    {
                        resultCenterTile = posCenterTile;
                        break;
                    }
                    possibleCenterTiles.Remove(posCenterTile);
                }
            }
        }

        Smooth.Pools.ListPool<Tile>.Instance.Release(possibleCenterTiles);
    }

    /// <summary>
    /// Base move-out age plus the city's trait adjustment.
    /// </summary>
    public int GetChildMoveOutAge { get { return Values.follower.ageToMoveOut + TraitBonuses.ChildMoveoutAgeAdjust; } }

    public TraitBonuses TraitBonuses { get { return cProps.cityTraits.traitBonuses; } }

    /// <summary>
    /// Plays or stops the festival particles. For The Conviction monument, starting a festival
    /// makes the city and all its followers able to move at once, and ending it clears the
    /// aggressive-expansion flag.
    /// </summary>
    private void OnFestivalStart(bool started)
    {
        if (started)
        {
            festivalParticle.Play(true);
        }
        else
        {
            festivalParticle.Stop();
        }

        if (started && cProps.monument.Type == MonumentType.TheConviction)
        {
            ResetMigrationTimers(onlyCity: false);
        }
        else if (!started && cProps.monument.Type == MonumentType.TheConviction)
        {
            movedDuringAgressiveEx = false;
        }
    }

    /// <summary>
    /// True while agesExisted has not passed Values.map.newCityAges.
    /// </summary>
    public bool IsNewlyFoundedCity { get {return agesExisted <= Values.map.newCityAges; } }

    #region Needs

    /// <summary>
    /// City-level needs are changed through each follower, since the city stores no needs of its
    /// own.
    /// </summary>
    public void ModifyNeed(Need need, float modifier)
    {
        foreach (var follower in followers)
        {
            follower.ModifyNeed(need, modifier);
        }
    }

    /// <summary>
    /// Averages all followers' needs on every read, so repeated reads inside a loop recompute the
    /// average each time.
    /// </summary>
    public Needs Needs { get { return Needs.Average(followers.Select(f => f.Needs)); } }
    #endregion
}
