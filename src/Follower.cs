/*
 * Drives a single follower in the world: its saved state (age, hunger, food, needs, thoughts,
 * children, cooldowns), its links to a home city, hut, tile and map, and its reactions to time
 * passing, danger and death. New followers are set up through Initialize, while loaded ones come
 * back through protobuf-net and then OnDeserialized, which restores the references the save does
 * not hold. The game clock calls TimeUnitUpdate and AgeUpdate; AgeUpdate ages the follower, adds
 * hunger and eats from personal food, falling back to city storage, and CheckDeath turns a limit
 * reached into Kill. AddPrioritiesToTaskQueue converts need values and city frustrations into task
 * priorities for the agent. Food changes report into the home city's prediction averages, and
 * resource gains or spending go through the city's storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using UnityEngine;
using Sylatro;
using ProtoWrap;
using ProtoBuf;
using Smooth.Algebraics;
using Smooth.Collections;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Smooth.Pools;

/// <summary>
/// AsReferenceDefault makes protobuf-net track Follower instances by reference, so a follower
/// referenced from several places, such as another follower's killer field, is written once and
/// shared again on load.
/// </summary>
[ProtoContract( AsReferenceDefault = true )]
public class Follower : MonoBehaviour, IFollower, IWordApplicable, ICityID, IWalkable, ITarget, IClaimable
{
    // Events
    public static event Action<Follower, CauseOfDeath> OnAnyFollowerKilled = (a, b) => {};
    /// <summary>
    /// Both static hooks start with an empty delegate, so they can be invoked directly without any
    /// subscriber; OnAnyFollowerMoved has no such default and is raised through SafeInvoke.
    /// </summary>
    public static Action<Follower> OnAnyFollowerBorn = (a) => {};
    /// <summary>
    /// Raised by the homeCity setter only when a follower already in a city is given a different
    /// non-null city, never on the first assignment or when the city is cleared.
    /// </summary>
    public static Action<Follower, City> OnAnyFollowerMoved;

    City _homeCity;

    public City homeCity {
        get { return _homeCity; }
        // Reparents both the follower and its hut, so homeHut must already be assigned, and map
        // must be set for the null case; Initialize and OnDeserialized assign these before
        // homeCity for that reason.
        set {
            // The move event is checked before _homeCity is overwritten, because the comparison
            // needs the old city.
            if(value != null && _homeCity != value && _homeCity != null) OnAnyFollowerMoved.SafeInvoke(this, value);
            _homeCity = value;

            if(_homeCity != null) {
                // SetParent with true keeps the world position, so changing city moves the
                // follower and hut in the hierarchy only, not in the scene.
                this.transform.SetParent(_homeCity.transform, true);
                this.homeHut.transform.SetParent(_homeCity.transform, true);
            } else {
                this.transform.SetParent(map.transform, true);
                this.homeHut.transform.SetParent(map.transform, true);
            }

            // Fires on every assignment, including assigning the same city again, with -1 when the
            // city is now null.
            if(this.cityIndexChanged != null) this.cityIndexChanged(this.cityID);
        }
    }
    /// <summary>
    /// -1 marks a follower without a home city; birthCityIndex uses the same value as its default.
    /// </summary>
    public int cityID {
        get { return homeCity != null ? homeCity.cityID : -1; }
    }

    public event NewCityEvent cityIndexChanged;

    public Map map { get; private set; }

    public Island island {
        get { return centerTile.island; }
    }

    CommandmentManager cmdManager;
    public CommandmentBalloon balloon;
    [SerializeField]
    FollowerFrustrationUI frustrationUI;
    [SerializeField]
    GameObject tweenedNotificationPrefab;
    [SerializeField]
    float tweenedNotificationScale = 3f;
    [SerializeField]
    GameObject selectNotificationOverride;
    [SerializeField]
    GameObject selectNotification;
    public GameObject workStrikeEffect;

    [Header("Death")]
    public float deathDestroyDelay;
    public GameObject deathSpiritPrefab;
    public float deathSpiritDuration;

    /// <summary>
    /// Created at field initialisation and invoked from Die after the visual death steps;
    /// NonSerialized keeps it out of both Unity serialization and the save.
    /// </summary>
    [NonSerialized]
    public UnityEngine.Events.UnityEvent deathCallback = Memory.New<UnityEngine.Events.UnityEvent>();

    /// <summary>
    /// Any value other than Unassigned makes IsAlive false; Kill is the method that sets it.
    /// </summary>
    [NonSerialized]
    public CauseOfDeath causeOfDeath = CauseOfDeath.Unassigned;

    bool ActiveFollower;
    /// <summary>
    /// Selecting or deselecting adds or removes the FollowerSelection highlight cause on both the
    /// follower and its hut, so another cause such as Tutorial keeps the selection marker visible.
    /// </summary>
    public bool isActiveFollower {
        get { return ActiveFollower; }
        set {
            if(value) {
                HighlightFollower( HighlightedBy.FollowerSelection, true );
                if(homeHut) {
                    homeHut.HighlightHut( Hut.HighlightedBy.FollowerSelection, true );
                }
            } else {
                HighlightFollower( HighlightedBy.FollowerSelection, false );
                if(homeHut) {
                    homeHut.HighlightHut( Hut.HighlightedBy.FollowerSelection, false );
                }
            }
            ActiveFollower = value;
        }
    }

    /// <summary>
    /// Upper bound for each child's age counter, fixed in Awake from the standard maximum age; for
    /// example 0.25 times 100 gives 25.
    /// </summary>
    int maxChildAge;

    /// <summary>
    /// Set in OnApplicationQuit so the popup closing in OnDestroy is skipped during shutdown.
    /// </summary>
    bool applicationQuitting = false;

    /// <summary>
    /// Extra food each child adds per point of hunger eaten; for example 0.5 per child with two
    /// children adds 1 to the per-hunger cost in Eat.
    /// </summary>
    public float ChildrenFoodPerHunger {
        get { return Values.follower.foodPerHungerPerChild * children.Count; }
    }

    /// <summary>
    /// True within the top tenth of either limit; with hungerMax 10 hunger 9 qualifies, and with
    /// maxAge 100 age 90 does.
    /// </summary>
    public bool isCloseToDeath {
        get { return hunger >= hungerMax*0.9f || age >= maxAge*0.9f; }
    }

    public FollowerAnimation followerAnimation { get { return models.animation; } }
    AnimationBase IWalkable.animation => this.followerAnimation;
    GameObject IWalkable.gameObject { get { return base.gameObject; } }

    private float notificationTimestamp = 0;

    /// <summary>
    /// A migration counts as active whenever the Option holds a value; the follower does not clear
    /// it itself.
    /// </summary>
    public bool IsMigrating {
        get { return this.Migration.isSome; }
    }

    public Option<Migration> Migration {
        get { return migration; }
        set { this.migration = value; }
    }
    Option<Migration> migration = Option<Migration>.None;

    public Needs Needs {
        get { return this.needs.needs; }
    }

    #region Load Serialize Variables

    /// <summary>
    /// These three members store the GameObject name and local transform directly in the save, so
    /// loading a follower restores its name and pose under whichever parent it is given.
    /// </summary>
    [ProtoMember(1)]
    string objectName
    {
        get { return this.gameObject.name; }
        set { this.gameObject.name = value; }
    }
    [ProtoMember(2)]
    Vector3 objectPosition
    {
        get { return this.transform.localPosition; }
        set { this.transform.localPosition = value; }
    }
    [ProtoMember(3)]
    Quaternion objectRotation
    {
        get { return this.transform.localRotation; }
        set { this.transform.localRotation = value; }
    }

    // Booleans

    [ProtoMember(52)]
    public bool buildingCity { get; private set; }
    /// <summary>
    /// Plain flag saved with the follower; buildingCity above is changed only through
    /// SetBuildingCity so the map counter stays in step.
    /// </summary>
    [ProtoMember(4)]
    public bool fishingBoatBuilt;

    // Ageing
    [NonSerialized, ProtoMember(7)]
    public int age;
    /// <summary>
    /// NonSerialized keeps Unity from serializing these fields in the scene or prefab, while their
    /// ProtoMember tags still write them into the save file.
    /// </summary>
    [NonSerialized, ProtoMember(8)]
    public int maxAge;
    [NonSerialized, ProtoMember(9)]
    public int middleAge;
    [NonSerialized, ProtoMember(10)]
    public int adulthoodAge;
    [NonSerialized, ProtoMember(11)]
    public int retirementAge;

    // Hunger
    [NonSerialized, ProtoMember(12)]
    public float hunger;
    /// <summary>
    /// Holds the task that was interrupted when the follower last fled from an animal in
    /// StartHuntedBehavior.
    /// </summary>
    [NonSerialized, ProtoMember(59)]
    public Task scaredTask = Task.Unassigned;

    /// <summary>
    /// Counts time units since the last move, up to followerMigrateCooldown; CanMove is true once
    /// it reaches that cooldown, and ActivateMoveCooldown sets it back to zero.
    /// </summary>
    [ProtoMember(62)]
    public int timeSinceMove;

    [NonSerialized]
    public TaskQueue lastTasks;
    
    // Socialize
    public float socialActiveness {
        get { return _socialActiveness; }
        // Clamped to the range 0 to maxSocialActivness on every write, so the decrease in
        // TimeUnitUpdate stops at zero.
        set { _socialActiveness = Mathf.Clamp( value, 0, Values.follower.maxSocialActivness ); }
    }
    [ProtoMember(50)]
    float _socialActiveness;

    // Food
    [ProtoMember(47)]
    float _food;
    /// <summary>
    /// Negative values are stored as zero, and every write with a home city reports the change to
    /// that city's prediction averages.
    /// </summary>
    public float food {
        get { return _food; }
        set {
            // foodError is old minus requested value and is computed before the clamp, so it
            // reflects the unclamped request; for example 10 set to 4 gives 6, and 3 set to -2
            // gives 5.
            var lastFood = _food;
            _food = value;
            var foodError = lastFood - _food;
            if(_food < 0f) _food = 0f;

            // A negative request reports the size of foodError as food gained, a positive request
            // reports foodError as food lost (negative when food rose), and exactly zero reports
            // nothing; RemoveFood writes _food directly and so skips this bookkeeping.
            if(homeCity != null) {
                if(value < 0) {
                    homeCity.cProps.predictionAverages.AddToFoodGained( Mathf.Abs( foodError ) );
                }
                if(value > 0) {
                    homeCity.cProps.predictionAverages.AddToFoodLost( foodError );
                }
            }
        }
    }

    /// <summary>
    /// Thresholds filled in Initialize: the satisfied and abundance fractions of the storage
    /// maximum plus 2 and plus 1; AddPrioritiesToTaskQueue compares personal food with one of the
    /// food levels.
    /// </summary>
    [NonSerialized, ProtoMember(13)]
    public float foodSatisfiedLevel;
    [NonSerialized, ProtoMember(14)]
    public float foodAbundanceLevel;

    [Header("References")]
    [ProtoMember(51)]
    [SerializeField]
    FollowerNeeds needs;

    [NonSerialized, ProtoMember(16)]
    public float metalsSatisfiedLevel;
    [NonSerialized, ProtoMember(17)]
    public float metalsAbundanceLevel;

    [NonSerialized, ProtoMember(18)]
    public float fertility;

    [NonSerialized, ProtoMember(20)]
    public int kidsSatisfiedLevel;

    [ProtoMember(70)]
    public ThoughtCollection thoughtCollection;
    [NonSerialized, ProtoMember(68)]
    public List<KeyString> currentThoughtStrings = new List<KeyString>();
    /// <summary>
    /// The thoughts currently shown, keyed by trigger with the argument each one displays;
    /// GetNewThoughts rebuilds it and currentThoughtStrings from it.
    /// </summary>
    [NonSerialized, ProtoMember(71)]
    public ProtoWrap.Dictionary<ThoughtTrigger, Thought.ArgumentTarget> currentThoughtTriggers
        = new ProtoWrap.Dictionary<ThoughtTrigger, Thought.ArgumentTarget>();
    public event System.Action OnNewThought;

    // Other
    [NonSerialized, ProtoMember(22)]
    public Tile homeTile;

    [ProtoMember(30)]
    public Tile centerTile { get; set; }

    [NonSerialized, ProtoMember(25)]
    public FollowerModels models;

    /// <summary>
    /// protobuf-net leaves a field equal to its DefaultValue out of the save, so -1 is the value a
    /// load assumes when the field is missing.
    /// </summary>
    [ProtoMember(32), DefaultValue(-1)]
    private int birthCityIndex;
    [NonSerialized, ProtoMember(35)]
    public bool birthEvent;
    [ProtoMember(36)]
    public bool isClaimed { get; set; }

    [NonSerialized, ProtoMember(37)]
    public FollowerAgent agent;
    
    /// <summary>
    /// Assigned in Initialize before homeCity, since the homeCity setter reparents the hut.
    /// </summary>
    [NonSerialized, ProtoMember(38)]
    public Hut homeHut;

    [NonSerialized, ProtoMember(39)]
    public float hungerMax;

    [NonSerialized, ProtoMember(40)]
    public bool deathEvent;

    [NonSerialized, ProtoMember(41)]
    public float starvingLevel;
    [NonSerialized, ProtoMember(42)]
    public float hungerLevel;
    [NonSerialized, ProtoMember(33)]
    public float overfedLevel;

    public enum HuntMode {
        Hunter, Warrior
    }

    public enum HighlightedBy {
        FollowerSelection, Tutorial
    }

    [NonSerialized, ProtoMember(58)]
    public HuntMode currentHuntMode;
    /// <summary>
    /// Counts up in UpdateWarriorCooldown to the regeneration time plus the city's warrior training
    /// adjustment, and CanSendWarrior compares against that same total.
    /// </summary>
    [ProtoMember(61)]
    int warCooldown;
    public int WarriorCooldown { get { return warCooldown; } }
    /// <summary>
    /// With a regeneration time of 5 and an adjustment of -1, the follower can be sent once
    /// warCooldown reaches 4.
    /// </summary>
    public bool CanSendWarrior {
        get { return warCooldown >= Values.follower.WarriorRegenerateTimeUnits + homeCity.TraitBonuses.WarriorTrainingAdjust; }
    }

    /// <summary>
    /// Saved as a reference to the follower that caused the death, or null; the death bulletin uses
    /// its name when present.
    /// </summary>
    [ProtoMember(63)]
    Follower killer;
    public Follower Killer { get { return killer; } }

    /// <summary>
    /// True only while the agent's current action is a Rest action; Die queues a Rest order, so
    /// dead followers usually report resting as well.
    /// </summary>
    public bool IsResting {
        get {
            return agent != null ? agent.CurrentAction is Sylatro.Actions.Rest : false;
        }
    }

    #endregion

    #region Identity

    // Identity
    [Header("Identity"), ProtoMember(48)]
    string currentName;
    /// <summary>
    /// Defaults to an empty delegate so it can be called directly; Awake adds the balloon's title
    /// setter and OnDestroy removes it.
    /// </summary>
    public event Action<string> OnCurrentNameChanged = (a) => {};
    [ProtoMember(44)]
    public int Identifier;
    [NonSerialized, ProtoMember(45)]
    public string BirthCityFirstKey;
    [NonSerialized, ProtoMember(46)]
    public string BirthCitySecondKey;
    [ProtoMember(60)]
    public bool isRenamed;
    [ProtoMember(67)]
    public bool beenRenamed { get; private set; }
    public string followerNameBeginKey = "FOLLOWER_TEXT_NAME_PRE_INDEX";
    public readonly Func<string, string> FollowerNameFormat = StringExtension.ToCapitalizedWords;

    #endregion

    #region Reproduction

    /// <summary>
    /// AsReference makes protobuf-net share ChildData instances by reference in the save.
    /// </summary>
    [ProtoMember(43, AsReference = true)]
    public List<ChildData> children = Memory.New<List<ChildData>>();

    #endregion

    /// <summary>
    /// Liveness depends only on causeOfDeath, so a follower counts as dead from the moment Kill
    /// runs, before any death visuals.
    /// </summary>
    public bool IsAlive {
        get { return causeOfDeath == CauseOfDeath.Unassigned; }
    }
    public bool HasChildren {
        get { return children.Count > 0; }
    }

    /// <summary>
    /// Reading the name never returns empty: a missing name is replaced by the localized prefix
    /// plus Identifier, passed through FollowerNameFormat.
    /// </summary>
    public string CurrentName {
        get {
            // Generating the default name also raises OnCurrentNameChanged and clears beenRenamed,
            // so a generated name never counts as a rename.
            if(string.IsNullOrEmpty(currentName)) {
                currentName = FollowerNameFormat(GetFollowerNameWithIndex());
                OnCurrentNameChanged(currentName);
                this.beenRenamed = false;
            }
            return currentName;
        }
        // The setter formats the value first and then compares it with the getter, which may
        // generate the default name before the comparison.
        set {
            string v = this.FollowerNameFormat(value);
            // Only a real change raises the rename event, analytics and tutorial flag; in
            // Initialize the assigned default equals the generated one, so nothing fires there.
            if(v != this.CurrentName) {
                currentName = v;
                OnCurrentNameChanged(v);
                EventManager.Invoke( GameEvents.FollowerEvent.Renamed( this ) );
                AnalyticHelper.RenameFollower();
                TutorialFlags.Set(TutorialFlags.Flag.HasRenamedFollower);
                this.beenRenamed = true;
            }
        }
    }

    // Other constants
    public static float MaxFood { get { return Values.storage.foodMax; } }

    Maybe<TwitchAPI.Viewer> twitchViewer = Maybe.Nothing;
    /// <summary>
    /// Assigning a different viewer renames the follower to the viewer's display name, or to the
    /// indexed default name when the viewer is cleared.
    /// </summary>
    public Maybe<TwitchAPI.Viewer> TwitchViewer {
        get { return twitchViewer; }
        set {
            if(value != twitchViewer) {
                twitchViewer = value;
                CurrentName = twitchViewer.Select( v => v.display_name ).FromMaybe( () => GetFollowerNameWithIndex() );
                // The CurrentName assignment above sets beenRenamed to true, so it is turned back
                // off only when the viewer is removed; a viewer's name still counts as a rename.
                if(twitchViewer == Maybe.Nothing) {
                    this.beenRenamed = false;
                }
            }
        }
    }

    /// <summary>
    /// Holds the set of causes currently highlighting the follower; the selection marker stays
    /// visible while this list is non-empty.
    /// </summary>
    List<Follower.HighlightedBy> highlightedByObjects = Memory.New<List<Follower.HighlightedBy>>();
    
    FeedbackControls feedbackControls;

    public Transform tutorialFocus;
    /// <summary>
    /// Fetches sibling components before Initialize or OnDeserialized use them and subscribes the
    /// balloon title to name changes.
    /// </summary>
    private void Awake()
    {
        models = GetComponent<FollowerModels>();
        agent = GetComponent<FollowerAgent>();

        // Cast to int truncates; for example 0.33 of 100 gives 33.
        maxChildAge = (int)(Values.follower.ageChildMaxPercentage * Values.follower.standardMaxAge);
        OnCurrentNameChanged += balloon.SetTitleText;
    }

    /// <summary>
    /// Closes any open popup for this follower before unsubscribing the balloon from name changes.
    /// </summary>
    void OnDestroy()
    {
        CheckAndClosePopup();
        OnCurrentNameChanged -= balloon.SetTitleText;
    }

    /// <summary>
    /// Runs only for the selected follower and not during application quit; each reference on the
    /// way to the popup is checked before ClosePopup, and clearing isActiveFollower also removes
    /// the selection highlight.
    /// </summary>
    void CheckAndClosePopup ()
    {
        if(this.isActiveFollower && !applicationQuitting) {
            if(homeCity != null && homeCity.feedbackControls != null && homeCity.deathHuts != null && homeCity.feedbackControls.huts.FollowerPopup != null) homeCity.feedbackControls.huts.FollowerPopup.ClosePopup();
            this.isActiveFollower = false;
        }
    }

    /// <summary>
    /// Unity calls this before objects are destroyed on quit, so later OnDestroy calls see the
    /// flag.
    /// </summary>
    void OnApplicationQuit()
    {
        applicationQuitting = true;
    }

    /// <summary>
    /// Sets up a freshly created follower; call order matters because the homeCity setter needs
    /// homeHut and map, SetStamina needs the agent, and GetNewThoughts needs homeCity and
    /// thoughtCollection.
    /// </summary>
    public void Initialize (City setHomeCity, Tile setHomeTile, Hut setHomeHut, Map setMap, CommandmentManager setCmdManager,
                            FeedbackControls feedbackControls, float startFood, float _hunger, float _hungerMax, int Identity, int StartAge = 0) {

        var followerVs = Values.follower;
        var storageVs = Values.storage;

        // Set Refs //
        map              = setMap;
        cmdManager       = setCmdManager;
        // The hut and follower point at each other from here on; OnDeserialized repeats the hut
        // link after a load.
        homeHut          = setHomeHut;
        homeHut.follower = this;
        homeCity         = setHomeCity;
        // Recorded once at birth; the debug info compares it with cityID to report whether the
        // follower has moved.
        birthCityIndex   = homeCity.cityID;
        homeTile         = setHomeTile;
        centerTile       = homeTile;
        // Snaps the follower to its home tile's point, after the city setter has already
        // reparented it.
        transform.position = centerTile.point;
        buildingCity     = false;
        
        this.feedbackControls = feedbackControls;

        // Set Basic Variables //////////////////////////////////////////////////
        food              =  startFood;
        // homeCity is already set, so the food assignment just before this line passed through the
        // setter's prediction bookkeeping.
        age               =  StartAge;
        maxAge            =  followerVs.standardMaxAge;
        hunger            =  _hunger;
        hungerMax         =  _hungerMax;
        // Example: foodMax 20 with a satisfied fraction of 0.5 gives 12, and an abundance fraction
        // of 0.8 gives 17.
        foodSatisfiedLevel =  storageVs.foodMax * storageVs.satisfiedPercentage + 2f;
        foodAbundanceLevel =  storageVs.foodMax * storageVs.abundancePercentage + 1f;
        metalsSatisfiedLevel =  storageVs.metalMax * storageVs.satisfiedPercentage;
        metalsAbundanceLevel =  storageVs.metalMax * storageVs.abundancePercentage;
        starvingLevel     =  hungerMax * followerVs.starvingPercentage;
        hungerLevel       =  hungerMax * followerVs.hungerNormalPercentage;
        overfedLevel      =  hungerMax * followerVs.hungerOverfedPercentage;
        fertility =  0f;
        // Random.Range with integers excludes the upper bound, so the target lies between 1 and
        // childrenMax inclusive.
        kidsSatisfiedLevel          =  UnityEngine.Random.Range( 1, followerVs.childrenMax + 1 );
        // Starting at the cooldown lets a new follower move right away.
        timeSinceMove = Values.map.followerMigrateCooldown;

        causeOfDeath = CauseOfDeath.Unassigned;

        SetAges();  // Need to call Age before calling Stamina
        SetStamina(followerVs.birthedFollowersEnergyStart.RandomValue());
        
        BirthCityFirstKey  = homeCity.cityNameFirstLocalizationKey;
        BirthCitySecondKey = homeCity.cityNameSecondLocalizationKey;
        Identifier         = Identity;
        // Identifier is set just before this, so the generated default and the assigned name
        // match.
        CurrentName        = GetFollowerNameWithIndex();
        // The GameObject name combines a map name, or "No name" when the list is empty, with the
        // identifier and city; for example "X (#7 of Y)".
        name               = string.Format("{0} (#{1} of {2})", map.names.Count > 0 ? map.names.TakeLast() : "No name", Identifier, homeCity.CityName);
        
        // Init sub-behaviours
        if(balloon) balloon.Init(cmdManager);
        models.Init();
        agent.Init();
        frustrationUI.Init();
        this.InitMotivations();
        this.needs.Init();
        // Fills the first set of thoughts; false clears any triggers and draws a full set.
        GetNewThoughts(false);

        OnAnyFollowerBorn(this);

        EventManager.Invoke( GameEvents.FollowerEvent.Born( this ) );
    }

    #region Need

    /// <summary>
    /// Changes the need value, then shows a floating notification matching the need, with a minus
    /// prefix for negative modifiers.
    /// </summary>
    public void ModifyNeed(Need need, float modifier) {
        needs.needs.Modify(need, modifier);

        if(followerAnimation != null) {
            NotificationType notification = NotificationType.Abundance;
            Prefix prefix = Prefix.Add;
            if(modifier < 0) {
                prefix = Prefix.Subtrakt;
            }
            switch(need) {
                case Need.Sustenance:
                    notification = NotificationType.Sustenance;
                    break;
                case Need.Offspring:
                    notification = NotificationType.Offspring;
                    break;
                case Need.Fellowship:
                    notification = NotificationType.Fellowship;
                    break;
                case Need.Surplus:
                    notification = NotificationType.Abundance;
                    break;
                case Need.Esteem:
                    notification = NotificationType.Esteem;
                    break;
                case Need.Safety:
                    notification = NotificationType.Safety;
                    break;
            }
            var tweenNotif = PrefabHelper.Spawn<TweenedNotification>(tweenedNotificationPrefab, transform);
            tweenNotif.transform.localScale = Vector3.one * tweenedNotificationScale;
            // Lerp clamps its factor to 0..1, so any negative modifier shows at 0.2 and modifiers
            // at or above needsMultiplier show at 1; half the multiplier gives 0.6.
            var magnitude = Mathf.Lerp(0.2f, 1f, modifier / Values.follower.needsMultiplier);
            tweenNotif.Show(notification, prefix, true, 1f, string.Empty, true, magnitude);
        }
    }

    /// <summary>
    /// ToFloat01 brings the value into the 0 to 1 range before it is stored.
    /// </summary>
    public void SetNeed (Need need, float value)
    {
        needs.needs.Set( need, value.ToFloat01() );
    }

    #endregion

    #region Sylatro and Tasks

    /// <summary>
    /// With positive set, a less satisfied need gives a higher priority (need value 0.3 gives 0.7);
    /// otherwise the raw value is used; multiplier scales all six need priorities.
    /// </summary>
    public void AddPrioritiesToTaskQueue(TaskQueue tasks, CityProperties cProps, bool positive = true, float multiplier = 1f) {
        var foodPriority    = multiplier * (positive ? (1f - needs.needs.food.Value    ) : needs.needs.food.Value);
        var socialPriority  = multiplier * (positive ? (1f - needs.needs.social.Value  ) : needs.needs.social.Value);
        var kidsPriority    = multiplier * (positive ? (1f - needs.needs.offspring.Value) : needs.needs.offspring.Value);
        var safetyPriority  = multiplier * (positive ? (1f - needs.needs.safety.Value  ) : needs.needs.safety.Value);
        var surplusPriority = multiplier * (positive ? (1f - needs.needs.abundance.Value) : needs.needs.abundance.Value);
        var esteemPriority  = multiplier * (positive ? (1f - needs.needs.esteem.Value  ) : needs.needs.esteem.Value);

        var foodReason      = FollowerOrder.Reason.FoodCrave;

        // City storage below its satisfied level adds one foodNotSatisfiedPrio; the personal check
        // below can add a second, and its reason replaces this one.
        var foodStorageLow = cProps.storage.storageFood < Values.storage.foodMax * Values.storage.satisfiedPercentage;
        if(foodStorageLow) {
            foodPriority   += Values.follower.foodNotSatisfiedPrio;
            foodReason      = FollowerOrder.Reason.FoodLowStorage;
        }

        var hasChildren   = children.Count > 0;
        var foodThreshold = hasChildren ? foodAbundanceLevel : foodSatisfiedLevel;
        var foodLow       = food < foodThreshold;
        // Followers with children compare against the abundance level instead of the satisfied
        // level; with both checks true food gets two extra increments and the FoodStarve reason.
        if(foodLow) {
            foodPriority   += Values.follower.foodNotSatisfiedPrio;
            foodReason     = FollowerOrder.Reason.FoodStarve;
        }

        // Metal shares the safety priority, and Prosperity and Production share the surplus
        // priority.
        tasks.AddResourcePriority(PotentialResources.Food,        cProps, foodPriority,    foodReason );
        tasks.AddResourcePriority(PotentialResources.Metal,       cProps, safetyPriority,  Sylatro.FollowerOrder.Reason.SafetyCrave );
        tasks.AddResourcePriority(PotentialResources.Prosperity,  cProps, surplusPriority, Sylatro.FollowerOrder.Reason.SurplusCrave );
        tasks.AddResourcePriority(PotentialResources.Production,  cProps, surplusPriority, Sylatro.FollowerOrder.Reason.SurplusCrave );
        tasks.AddResourcePriority(PotentialResources.Expertise,   cProps, esteemPriority,  Sylatro.FollowerOrder.Reason.EsteemCrave );
        
        // Reproduction gets both the offspring and the safety priority under separate reasons.
        tasks.reproduce.AddPriority(kidsPriority,    Sylatro.FollowerOrder.Reason.OffspringCrave );
        tasks.reproduce.AddPriority(safetyPriority,  Sylatro.FollowerOrder.Reason.SafetyCrave );
        
        tasks.socialise.AddPriority(socialPriority, Sylatro.FollowerOrder.Reason.SocialCrave );
        tasks.createAlliance.AddPriority(socialPriority, Sylatro.FollowerOrder.Reason.SocialCrave );

        // Fixed priorities: 2 for a possible monument, 3 for expertise while both are not yet
        // complete, and 3 when the city can build a hut.
        if(homeCity.cProps.monument.BuildIsPossible)
            tasks.buildMonument.AddPriority(2f, Sylatro.FollowerOrder.Reason.Default );

        var expertise = this.homeCity.cProps.expertise;
        if(expertise.HasAcquiredExpertise && !expertise.HasCompletedBoth()) {
            tasks.buildExpertise.AddPriority(3f, Sylatro.FollowerOrder.Reason.Default);
        }

        if(homeCity.canBuildHut) {
            tasks.buildHut.AddPriority(3, Sylatro.FollowerOrder.Reason.Default );
        }

        // Commandment-driven priorities
        var commandmentPrio = Values.commandment.commandmentPrio * 10;

        // A safety frustration is acted on here and then reset, so it affects the one queue built
        // on this call.
        if(homeCity.IsFrustrationAllowed(Need.Safety)) {
            // Without dangerous animals in the city's influence the follower always targets
            // another follower; with them it is a coin flip, since Random.Range with integers 0
            // and 2 returns 0 or 1.
            var dangerousAnimalInfluence = homeCity.influence.dangerousAnimals.Count > 0;
            var killSomeone = true;
            if(dangerousAnimalInfluence) {
                killSomeone = UnityEngine.Random.Range(0, 2) == 0;
            }

            // killFollower also gets a small priority for every follower age group; the animal
            // branch adds the commandment priority to each dangerous animal word as a target.
            if(killSomeone) {
                tasks.killFollower.AddPriority(commandmentPrio, Sylatro.FollowerOrder.Reason.SafetyFrustrated);
                tasks.killFollower.AddSmallPrioToAllFollowerAges();
            } else {
                tasks.destroyAnimals.AddPriority(commandmentPrio, Sylatro.FollowerOrder.Reason.SafetyFrustrated);
                foreach(Word animalTarget in WordHelper.DangerousAnimals) {
                    tasks.destroyAnimals.AddTargetPriority(animalTarget, commandmentPrio);
                }
            }

            homeCity.SafetyFrustration.ResetFrustration();
        }

        // Surplus frustration is not reset here, so it keeps adding these priorities on each call
        // while the city allows it.
        if(homeCity.IsFrustrationAllowed(Need.Surplus)) {
            var surplusMines = new [] { tasks.mineGem, tasks.mineGold, tasks.mineObsidian };
            var surplusBuildings = new [] { tasks.buildGemMine, tasks.buildGoldMine, tasks.buildObsidianMine };
            // One random offset is shared by all three mines; with commandmentPrio 10 and offset
            // 0.05 each mine gets 10.05 and each mine building 5.025.
            var randomPrioAlter = UnityEngine.Random.Range(-0.1f, 0.1f);
            foreach (var mine in surplusMines) mine.AddPriority(commandmentPrio + randomPrioAlter, Sylatro.FollowerOrder.Reason.AbundanceFrustrated);
            foreach (var mine in surplusBuildings) mine.AddPriority((commandmentPrio+randomPrioAlter)*0.5f, Sylatro.FollowerOrder.Reason.AbundanceFrustrated);
        }
    }

    #endregion

    #region Cannibalism

    /// <summary>
    /// Called only from Initialize; loaded followers get both motivations back from the save
    /// instead.
    /// </summary>
    private void InitMotivations ()
    {
        CannibalMotivation = new Motivation();
        MurderMotivation = new Motivation();

        // The second argument scales the reduction interval from ages into time units using the
        // game clock.
        CannibalMotivation.Init(1, Values.follower.cannibalReduceAges * GameTime.GetInstance().timeUnitsPerAge);
        MurderMotivation.Init(1, Values.follower.murderReduceAges * GameTime.GetInstance().timeUnitsPerAge);

        // Each follower gets its own random goal from the configured range.
        CannibalMotivation.SetGoal(Values.follower.cannibalMotivationNeeded.RandomValue());
        MurderMotivation.SetGoal(Values.follower.murderMotivationNeeded.RandomValue());
    }

    // cannibal motivation
    [ProtoMember(65)]
    public Motivation CannibalMotivation { get; private set; }
    [ProtoMember(66)]
    public Motivation MurderMotivation { get; private set; }

    #endregion



    /// <summary>
    /// Rebuilds what the save does not hold: map, command manager, city parenting, the hut's
    /// position and back-link, and the sub-behaviours, in that order.
    /// </summary>
    public void OnDeserialized (City setHomeCity, Map setMap, CommandmentManager setCmdManager)
    {
        map             = setMap;
        cmdManager      = setCmdManager;
        homeCity        = setHomeCity;
        // The hut's world position is taken from homeTile, which the save does hold.
        homeHut.transform.position = homeTile.point;
        homeHut.follower = this;
        homeHut.OnDeserialized();

        // Pushes the saved or generated name to subscribers such as the balloon title, since no
        // setter ran during the load.
        this.OnCurrentNameChanged(this.CurrentName);

        // Init Sub Behaviours
        if(balloon) balloon.Init(cmdManager);
        models.Init();

        frustrationUI.Init();

        // Children, agent and needs restore their own state last, after the follower's references
        // are in place.
        foreach (var child in children) child.OnDeserialized();

        agent.OnDeserialized();
        this.needs.OnDeserialized();
    }

    #region Selection

    /// <summary>
    /// Selection is routed through the feedback controls received in Initialize, which sets
    /// isActiveFollower via the UI.
    /// </summary>
    public void Select()
    {
        feedbackControls.SelectFollower( this, true );
    }

    public void SelectAndSnapTo()
    {
        Select();
        SnapTo();
    }

    public void SnapTo()
    {
        var cameraInstance = CameraController.instance;
        if(cameraInstance != null) cameraInstance.TeleportTo(transform.position);
    }

    public void ShowSelectionNotification(bool Override = true)
    {
        selectNotification.SetActive(true);
    }

    public void HideSelectionNotification(bool Override = true)
    {
        selectNotification.SetActive(false);
    }

    /// <summary>
    /// Linear scan of the small cause list.
    /// </summary>
    public bool isHighlightedBy( HighlightedBy highlightCause )
    {
        for(int i = 0; i < highlightedByObjects.Count; i++) {
            if(highlightedByObjects[i] == highlightCause) return true;
        }
        return false;
    }

    /// <summary>
    /// Adding a cause twice is ignored; removing an absent cause does nothing, and the marker hides
    /// only once no cause remains.
    /// </summary>
    public void HighlightFollower( HighlightedBy highlightingObject, bool highlight = true)
    {
		if(!highlight) {
			highlightedByObjects.Remove(highlightingObject);
            if(highlightedByObjects.Count == 0) {
                HideSelectionNotification();
            }
        } else {
            if(!highlightedByObjects.Contains(highlightingObject)) {
                highlightedByObjects.Add( highlightingObject );
                ShowSelectionNotification();
            }
        }
    }

    #endregion

    #region Death Functions

    public void Declare ()
    {
        if(followerAnimation) followerAnimation.Declare();
    }
    /// <summary>
    /// Plays out a death already decided: cancels orders, parks the agent on an endless wait,
    /// closes the popup, runs the death animation and callback, spawns the spirit, posts the
    /// bulletin and releases any viewer.
    /// </summary>
    public void Die()
    {
        // Releases the map's upcoming city count if the follower was founding one.
        SetBuildingCity(false);

        // The position and land state are captured before the animation changes them; at sea the
        // boat's death pose is set instead.
        var onLand = true;
        if(followerAnimation) {
            followerAnimation.deathPosition = this.gameObject.transform.position;
            onLand = followerAnimation.IsOnLand;
            
            if(!onLand) {
                followerAnimation.SetBoatDeathPosRot();
            }
        }
        // Clear out orders
        agent.CancelAllOrders();

        // Make them wait for forever
        var deathOrder = Memory.New<FollowerOrder>().SetAndClear( Task.Rest, null, null, FollowerModel.Keep, Sylatro.FollowerOrder.Reason.Default, Need.Unassigned );
        // WaitForever keeps the dead follower idle, and the order is added without stamina cost so
        // it is accepted after CancelAllOrders.
        deathOrder.AddAction( Sylatro.Action.Create<Sylatro.Actions.WaitForever>().Set(false) );
        agent.AddOrderNoStaminaCost( deathOrder );

        CheckAndClosePopup();

        if(followerAnimation) {
            followerAnimation.Die();
            // Reapplies the land state captured before the death animation.
            followerAnimation.IsOnLand = onLand;
        }

        if(balloon) balloon.Hide();

        if(deathCallback != null)
            deathCallback.Invoke();

        // Death spirit
        var deathSpiritGO = Instantiate(deathSpiritPrefab, transform, false);
        // The spirit is created as a child to take the follower's position, given the prefab's
        // rotation, then reparented to the follower's parent keeping its world pose, so it
        // outlives the follower's transform.
        deathSpiritGO.transform.rotation = deathSpiritPrefab.transform.rotation;
        deathSpiritGO.transform.SetParent(transform.parent, true);
        // Destroy with a delay removes the spirit after deathSpiritDuration seconds; at sea it is
        // moved to the saved death position.
        Object.Destroy(deathSpiritGO, deathSpiritDuration);
        if(followerAnimation && !followerAnimation.IsOnLand) {
            deathSpiritGO.transform.position = followerAnimation.deathPosition;
        }

        CheckDeathBulletinMessages();

        // Frees the viewer for naming another follower before the follower drops it.
        if(TwitchViewer.HasValue) {
            TwitchViewer.Value.hasNamedFollower = false;
            TwitchViewer = Maybe.Nothing;
        }

        homeCity.cProps.cityTraits.TriggerReveal( Need.Safety );
    }

    /// <summary>
    /// Builds the death message from the name, the localized cause key made from the upper-case
    /// cause name, and for cannibalism or murder the killer's name or a generic phrase.
    /// </summary>
    void CheckDeathBulletinMessages()
    {
        if(causeOfDeath == CauseOfDeath.Cannibalized || causeOfDeath == CauseOfDeath.KilledByFollower) {
            BulletinBoard.instance.AddMessage(new BulletinMessage(
                BulletinMessage.MessageCategory.Follower,
                KeyString.FromParams(KeyString.Key("BULLETIN_MSG_FOLLOWERDEATH_TITLE")),
                KeyString.FromParams(
                    KeyString.Text(GetNameWithCurrentCity()),
                    KeyString.Text(" "),
                    KeyString.Key("DEATHCAUSE_" + causeOfDeath.ToString().ToUpper()),
                    killer != null ? KeyString.Text(killer.CurrentName) : KeyString.Key("DEATHHUT_ANOTHER_FOLLOWER"),
                    KeyString.Text(".")),
                BulletinBoard.instance.followerSprite,
                BulletinBoard.instance.followerSpriteSize,
                centerTile.SnapTo,
                GlobalSFXStore.StoreUI.notificationNeutral,
                BulletinMessage.MsgType.NotImportant
                ));
        } else {
            BulletinBoard.instance.AddMessage(new BulletinMessage(
                BulletinMessage.MessageCategory.Follower,
                KeyString.FromParams(KeyString.Key("BULLETIN_MSG_FOLLOWERDEATH_TITLE")),
                KeyString.FromParams(
                    KeyString.Text(GetNameWithCurrentCity()),
                    KeyString.Text(" "),
                    KeyString.Key("DEATHCAUSE_" + causeOfDeath.ToString().ToUpper()),
                    KeyString.Text(".")),
                BulletinBoard.instance.followerSprite,
                BulletinBoard.instance.followerSpriteSize,
                centerTile.SnapTo,
                GlobalSFXStore.StoreUI.notificationNeutral,
                BulletinMessage.MsgType.NotImportant
                ));
        }

        // Lets the home city check its population after each death message.
        homeCity.CheckLowPop();
    }

    #endregion

    #region Giving Birth

    /// <summary>
    /// Starts the birth sequence as a coroutine on this follower, so it stops if the follower is
    /// destroyed.
    /// </summary>
    public void SignalBirth()
    {
        StartCoroutine(GiveBirth());
    }

    public IEnumerator GiveBirth ()
    {
        if(followerAnimation) {
            followerAnimation.Success();
        }

        // WaitForSeconds uses scaled game time, so the birth is delayed one game second after the
        // success animation.
        yield return new WaitForSeconds( 1f );

        // Fertility is reset only after the city has created the child.
        homeCity.BirthFollowerToParent(this, false);
        fertility = 0f;
    }
    #endregion

    /// <summary>
    /// The override check runs only while the selection marker is shown.
    /// </summary>
    private void Update()
    {
        if(selectNotification.activeSelf) {
            SelectionOverrideUpdate();
        }
    }

    void SelectionOverrideUpdate()
    {
        // The override object is visible whenever the follower uses a model other than None, and
        // is toggled only when its state differs.
        var noOverrideAnimOn = models.current != FollowerModel.None;
        if(selectNotificationOverride.activeSelf != noOverrideAnimOn) {
            selectNotificationOverride.SetActive(noOverrideAnimOn);
        }
    }
    
    /// <summary>
    /// Records the cause and killer, then updates the city's dead list, death tracker, statistics,
    /// analytics and events; the visual side is in Die.
    /// </summary>
    public void Kill(CauseOfDeath causeOfDeath, Follower killer = null)
    {
        this.causeOfDeath = causeOfDeath;
        this.killer = killer;
        
        // Kill does not check IsAlive, so a follower killed twice is added to the city's dead list
        // twice.
        if(homeCity) homeCity.deadFollowers.Add(this);

        FollowerDeathTracker.RegisterDeath( this.causeOfDeath );

        Statistics stats = Statistics.GetInstance();
        if(stats)
        {
            CauseOfDeath _cause = causeOfDeath;

            // Statistics count hippo and hyena deaths under the lion entry of both death arrays.
            if (causeOfDeath == CauseOfDeath.KilledByHippo || causeOfDeath == CauseOfDeath.KilledByHyena)
            {
                _cause = CauseOfDeath.KilledByLion;
            }

            // The enum value is used directly as the array index.
            stats._deaths[(int)_cause]++;
            stats._deathsHalfCycle[(int)_cause]++;
        }

        AnalyticHelper.FollowerDeath(this);
        CheckAndClosePopup();

        EventManager.Invoke( GameEvents.DeathEvent.Follower( this, causeOfDeath ) );
        EventManager.Invoke( GameEvents.FollowerEvent.Killed( this ) );

        OnAnyFollowerKilled( this, causeOfDeath );

        { // ASSOCIATIONS
            // Every death adds Death, Old and MiddleAged as base words; animal and hunger deaths
            // add their animal or condition plus a terrain word.
            var instance = AssociationList.Instance;
            instance.AddActionCount(AssociationList.ActionCounter.Death);
            instance.AddBaseWord(Word.Death);
            instance.AddBaseWord(Word.Old);
            instance.AddBaseWord(Word.MiddleAged);

            if(causeOfDeath == CauseOfDeath.KilledByHippo) {
                instance.AddBaseWord(Word.Hippo);
                instance.AddTargetWord(Word.Hippo);
                instance.AddBaseWord(Word.Jungle);
            }
            if(causeOfDeath == CauseOfDeath.KilledByLion) {
                instance.AddBaseWord(Word.Lion);
                instance.AddTargetWord(Word.Lion);
                instance.AddBaseWord(Word.Savannah);
            }
            if(causeOfDeath == CauseOfDeath.KilledByHyena) {
                instance.AddBaseWord(Word.Hyena);
                instance.AddTargetWord(Word.Hyena);
                instance.AddBaseWord(Word.Desert);
            }

            if(causeOfDeath == CauseOfDeath.NoFood) {
                instance.AddBaseWord(Word.Hungry);
                instance.AddTargetWord(Word.Hungry);
                instance.AddBaseWord(Word.Desert);
                instance.AddTargetWord(Word.Desert);
            }
        }
    }

    #region Debug
    
    /// <summary>
    /// Appends a debug summary of name, missing references and whether cityID still equals the
    /// birth city, then the agent's own summary.
    /// </summary>
    public void GetFollowerInfoString(StringBuilder b, string linePrefix) {
        b.AppendFormat("{0}Name: {1}\n", linePrefix, name);

        if(centerTile == null) b.AppendFormat("{0}currentTile is null\n", linePrefix);
        if(homeTile == null) b.AppendFormat("{0}homeTile is null\n", linePrefix);
        if(homeCity == null) b.AppendFormat("{0}homeCity is null\n", linePrefix);

        if(birthCityIndex == cityID) {
            b.AppendFormat("{0}Has not moved\n", linePrefix);
        } else {
            b.AppendFormat("{0}Has moved\n", linePrefix);
        }
        
        agent.GetAgentInfoString(b, linePrefix);
    }

    /// <summary>
    /// Writes the summary to the Unity console.
    /// </summary>
    public void LogFollowerInfo()
    {
        var b = Memory.New<StringBuilder>();
        GetFollowerInfoString(b, string.Empty);
        Debug.Log(b.ToString());
    }

    #endregion

    #region NameStuff

    /// <summary>
    /// Joins the name and the localized "of" text; no space is added between that text and the city
    /// name.
    /// </summary>
    public string GetFullName()
    {
        return CurrentName + " " + LocalizationUtility.GetTextValue("FOLLOWERPOPUP_TEXT_NAME_OF") + GetBirthCityName();
    }

    public string GetNameWithCurrentCity()
    {
        // Both name helpers read the current home city through GetBirthCityName; the stored birth
        // city keys are not used.
        return CurrentName + " " + LocalizationUtility.GetTextValue("FOLLOWERCITY_IN") + " " + GetBirthCityName();
    }

    public string GetBirthCityName()
    {
        return homeCity.CityName;
    }

    /// <summary>
    /// The default name is the localized prefix followed by Identifier, for example prefix plus 12.
    /// </summary>
    public string GetFollowerNameWithIndex()
    {
        string temp = LocalizationUtility.GetTextValue(followerNameBeginKey) + Identifier.ToString();

        return temp;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Exact type matches only: a subclass of the three sea actions does not count as at sea; a
    /// missing agent logs an error and returns false.
    /// </summary>
    public bool IsAtSea
    {
        get
        {
            if(agent == null) {
                Debug.LogError("Agent was null");
                return false;
            }
            var actionType = agent.CurrentAction?.GetType();
            return actionType == typeof(Sylatro.Actions.TravelAtSea)
                || actionType == typeof(Sylatro.Actions.FishAtSea)
                || actionType == typeof(Sylatro.Actions.FeedFish)
                ;
        }
    }

    /// <summary>
    /// overfedLevel is a fraction of hungerMax set in Initialize, whereas the Overfed word in
    /// IsApplicable checks hunger below zero.
    /// </summary>
    public bool IsOverfed
    {
        get { return hunger < overfedLevel; }
    }
    /// <summary>
    /// Starving from starvingLevel up, which is hungerMax times starvingPercentage.
    /// </summary>
    public bool IsStarving
    {
        get { return hunger >= starvingLevel; }
    }

    /// <summary>
    /// True from the moment timeSinceMove reaches the migrate cooldown; ActivateMoveCooldown sets
    /// it false again.
    /// </summary>
    public bool CanMove {
        get { return timeSinceMove >= Values.map.followerMigrateCooldown; }
    }

    public float CurrentStamina {
        get { return agent.CurrentStamina; }
    }
    public float MaxStamina {
        get { return agent.MaxStamina; }
    }

    /// <summary>
    /// Stamina lives on the agent; these members only forward to it.
    /// </summary>
    public void SetStamina (float value)
    {
        agent.SetCurrentStamina(value);
    }

    #endregion

    #region Notifications
    /// <summary>
    /// Maps the resource to its notification type; resources outside the five listed show nothing.
    /// </summary>
    public void SpawnResourceNotification(Resource resource, Prefix prefix, string text, float showTime = 1f, bool randomMovement = true) {

        NotificationType type = NotificationType.Food;
        switch(resource)
        {
            case Resource.Food:
                type = NotificationType.Food;
                break;
            case Resource.Metal:
                type = NotificationType.Metal;
                break;
            case Resource.Gems:
                type = NotificationType.Gems;
                break;
            case Resource.Gold:
                type = NotificationType.Gold;
                break;
            case Resource.Obsidian:
                type = NotificationType.Obsidian;
                break;
            default:
                return; 
        }

        // Unscaled time keeps the cooldown running while the game is paused or sped up;
        // notificationTimestamp starts at zero, so the first notification waits until unscaledTime
        // passes the cooldown.
        float timeNow = Time.unscaledTime;
        float timeSinceLastNotification = timeNow - notificationTimestamp;
        // Notifications inside the cooldown are dropped, not queued.
        if(timeSinceLastNotification > Values.follower.resourceNotificationCooldown)
        {
            SpawnNotification(type, prefix, showTime, text, randomMovement);
            notificationTimestamp = timeNow;
        }
    }

    /// <summary>
    /// Spawns a tweened notification under the follower at the configured scale.
    /// </summary>
    public void SpawnNotification(NotificationType type, Prefix prefix, float displayTime = 0f, string text = "", bool randomMovement = true)
    {
        var tweenNotif = PrefabHelper.Spawn<TweenedNotification>(tweenedNotificationPrefab, transform);
        tweenNotif.transform.localScale = Vector3.one * tweenedNotificationScale;
        // Notifications without text show at magnitude 0.5, those with text at 1.
        tweenNotif.Show(type, prefix, true, displayTime, text, randomMovement, string.IsNullOrEmpty(text) ? 0.5f : 1f);
    }

    #endregion

    /// <summary>
    /// Reacts to an animal attack: warriors and followers at sea ignore it, the current action
    /// target is marked as a threat, and when the follower won and is away from its hut it flees
    /// halfway home.
    /// </summary>
    public void StartHuntedBehavior ( Animal hunter, bool followerVictory )
    {
        if(this.models.current == FollowerModel.Warrior || IsAtSea) return;

        agent.MarkCurrentActionTargetAsThreat();

        // Compares the follower's current tile with its hut's tile.
        var hunterAndFollowerAreSameTile = centerTile == homeHut.centerTile;
        // A migration whose hut sits on another island skips the flight, since the path search
        // below works on one island.
        var followerIsMigratingAcrossSea = IsMigrating && homeHut.centerTile.island != centerTile.island;
        
        if(followerIsMigratingAcrossSea) return;

        if (followerVictory && !hunterAndFollowerAreSameTile)
        {
            // The interrupted task is stored before the orders are cancelled.
            scaredTask = agent.GetCurrentTask();
            agent.CancelAllOrders();

            var path = new List<Point>();
            island.FindPath( centerTile, homeHut.centerTile, path, false );
            if(path.Count >= 2) {
                // The flight stops at the middle of the path; with 7 points it walks to index 3 in
                // 3 steps.
                var intermediaryTile = island.GetTile( path[path.Count / 2] );

                var fleeOrder = FollowerOrder.Create().SetAndClear( Task.FleeFromAnimal, null, null, FollowerModel.Keep, Sylatro.FollowerOrder.Reason.Survival, Need.Unassigned );
                fleeOrder.AddAction( Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>().Set( path.Count / 2, false, intermediaryTile, true, false, true ) );
                agent.AddOrderNoStaminaCost( fleeOrder );

                // Tasks are added to the decide order only when stamina is exactly zero.
                var addTasks = this.CurrentStamina == 0;
                Sylatro.OrderBuilder.AddDecideOrderToFollowerAgent( this, addTasks );
            }
        }
    }

    /// <summary>
    /// The label is the localized need name followed by " Frustration".
    /// </summary>
    public void EnableFrustration (Need need)
    {
        this.frustrationUI.SetAndShow( string.Format("{0} Frustration", LocalizationUtility.GetTextValue( string.Format("POPUP_CITYNEEDS_TEXT_{0}", need.ToString().ToUpper())) ) );
    }

    public void DisableFrustration ()
    {
        this.frustrationUI.Hide();
    }

    /// <summary>
    /// Refreshes the shown thoughts: quick mode keeps only triggers that are both slow and trigger
    /// once, full mode drops them all, then random active follower and city thoughts fill the free
    /// slots.
    /// </summary>
    public void GetNewThoughts(bool quick = false)
    {
        var thoughtVs = Values.Thoughts;

        if(thoughtVs.quickThoughts && quick) {
            var triggersToRemove = ListPool<ThoughtTrigger>.Instance.Borrow();
            foreach(var pair in currentThoughtTriggers) {
                var thought = thoughtVs.GetThoughtFromTrigger(pair.Key);
                // A trigger stays in quick mode only when it is slow and triggers once; either
                // condition false removes it.
                if(!thought.slow || !thought.triggersOnce) {
                    triggersToRemove.Add(pair.Key);
                }
            }
            foreach(var trigger in triggersToRemove) {
                currentThoughtTriggers.Remove(trigger);
            }
            ListPool<ThoughtTrigger>.Instance.Release(triggersToRemove);
        } else {
            // Full mode, and quick mode when quick thoughts are disabled, start from an empty set.
            currentThoughtTriggers.Clear();
        }

        // When every slot is still filled the method returns before rebuilding
        // currentThoughtStrings, so the text stays as it was.
        if(currentThoughtTriggers.Count == thoughtVs.thoughtCount) return;

        // The candidate dictionary is borrowed from a pool and released at the end.
        var candidates = DictionaryPool<ThoughtTrigger, Thought.ArgumentTarget>.Instance.Borrow();
        var followerThoughts = thoughtCollection.GetAllActiveThoughts(quick);
        var cityThoughts = homeCity.cProps.cityThoughts.GetAllActiveThoughts(quick);
        foreach(var pair in followerThoughts) candidates.Add(pair);
        foreach(var pair in cityThoughts) candidates.Add(pair);

        var newThought = ThoughtTrigger.Unassigned;
        // Each pass removes one random candidate even when it is already shown, so with 3 slots, 1
        // held and 4 candidates at most 2 new thoughts are added.
        for(int i = currentThoughtTriggers.Count; i < thoughtVs.thoughtCount && candidates.Count > 0; i++) {
            var picked = candidates.GetRandom();
            candidates.Remove(picked.Key);
            if(!currentThoughtTriggers.ContainsKey(picked.Key)) {
                var thought = thoughtVs.GetThoughtFromTrigger(picked.Key);
                var trigger = thought.trigger;
                // A trigger belongs to the city collection when IsCityTrigger says so, otherwise
                // to the follower's collection; one-shot thoughts are untriggered there once
                // shown.
                var collection = thoughtVs.IsCityTrigger(trigger) ? homeCity.cProps.cityThoughts : thoughtCollection;
                if(thought.triggersOnce) {
                    collection.UnTriggerThought(trigger, false);
                }
                // Recency is checked only in the follower's own collection; a recent thought is
                // cleared from it and marks the refresh as bringing something new.
                if(thoughtCollection.ThoughtIsRecent(trigger)) {
                    newThought = trigger;
                    thoughtCollection.ClearThoughtFromRecent(trigger);
                }
                currentThoughtTriggers.Add(picked);
            }
        }

        // One notification and one OnNewThought call per refresh, however many recent thoughts
        // were picked.
        if(newThought != ThoughtTrigger.Unassigned) {
            SpawnNotification(NotificationType.Thought, Prefix.None, 3f, "NEW THOUGHT", false);
            OnNewThought.SafeInvoke();
        }

        this.currentThoughtStrings.Clear();
        // An empty set shows a placeholder key; otherwise entries are separated by newline text,
        // and the tutorial flag records that a follower has thoughts.
        if(currentThoughtTriggers.Count == 0) {
            currentThoughtStrings.Add(KeyString.Key("NO_ACTIVE_THOUGHTS_AVAILABLE"));
        } else {
            TutorialFlags.Set(TutorialFlags.Flag.FollowerHasThought);

            foreach(var pair in currentThoughtTriggers) {
                if(currentThoughtStrings.Count > 0) {
                    currentThoughtStrings.Add(KeyString.Text("\n"));
                }
                var key = string.Format("FOLLOWER_THOUGHT_{0}", pair.Key.ToString().ToUpper());
                // Triggers that need an argument format their key with the stored argument's text.
                if(pair.Key.NeedsArgument()) {
                    currentThoughtStrings.Add(KeyString.KeyFormat(key, pair.Value.ToString()));
                } else {
                    currentThoughtStrings.Add(KeyString.Key(key));
                }
            }
        }

        DictionaryPool<ThoughtTrigger, Thought.ArgumentTarget>.Instance.Release(candidates);
    }

    /// <summary>
    /// Requests only the room left up to foodMax and adds what storage actually returns; with
    /// foodMax 20 and food 12 it asks for 8.
    /// </summary>
    public void TakeFoodFromStorage()
    {
        food += this.homeCity.cProps.storage.RemoveFood(Values.storage.foodMax - food);
        homeCity.cProps.cityTraits.TriggerReveal( Need.Sustenance );
    }

    /// <summary>
    /// City traits can raise or lower the child limit.
    /// </summary>
    public int MaxChildrenCount
    {
        get { return Values.follower.childrenMax + homeCity.TraitBonuses.MaxChildrenAdjust; }
    }

    /// <summary>
    /// Derives life stage ages from maxAge; for maxAge 100, childhood 0.2 and work period 0.6,
    /// adulthood is 20, retirement (80 times 0.6) is 48 and middle age 34.
    /// </summary>
    private void SetAges ()
    {
        var followerVs = Values.follower;
        var birthHutAge = (int)(maxAge * followerVs.childhoodPercentage);
        adulthoodAge    = birthHutAge;
        // The work span is a fraction of the years after adulthood and is used as the retirement
        // age as is, not added to adulthoodAge.
        int workHutAge  = (int)((maxAge - adulthoodAge) * followerVs.workPeriodPercentage);
        retirementAge       = workHutAge;
        // Integer division rounds the midpoint down.
        middleAge       = ((workHutAge - adulthoodAge) / 2) + adulthoodAge;
    }

    /// <summary>
    /// Average of personal food and city gems, clamped to the average of their maxima; food 10 and
    /// gems 30 give 20, with a maximum of 30 for maxima 20 and 40.
    /// </summary>
    public float GetProsperity()
    {
        return Mathf.Clamp((food + homeCity.cProps.storage.totalGems) / 2, 0, ProsperityMax);
    }
    /// <summary>
    /// The matching maximum for GetProsperity; GetProduction uses metal and wealth the same way.
    /// </summary>
    public float ProsperityMax { get { return (Values.storage.foodMax + Values.storage.gemsMax) / 2f; } }

    public float GetProduction()
    {
        return Mathf.Clamp((homeCity.cProps.storage.totalMetal + homeCity.cProps.storage.wealth) / 2, 0, ProductionMax);
    }
    public float ProductionMax { get { return (Values.storage.metalMax + Values.storage.wealthMax) / 2f; } }

    /// <summary>
    /// Random chase strength plus metal per follower times the per-metal bonus, floored, plus the
    /// city's hunt adjustment.
    /// </summary>
    public int GetChaseDamage()
    {
        int damage = Values.follower.chaseStrength.RandomValue()
            + Mathf.FloorToInt(this.homeCity.cProps.storage.GetMetalsPerFollower() * Values.follower.huntAttackPerMetal)
            + homeCity.TraitBonuses.HuntStrengthAdjust;
        return damage;
    }

    /// <summary>
    /// Same formula as GetChaseDamage with fight strength instead of chase strength.
    /// </summary>
    public int GetFightDamage()
    {
        var followerPvs = Values.follower;
        int damage = followerPvs.fightStrength.RandomValue()
            + Mathf.FloorToInt(this.homeCity.cProps.storage.GetMetalsPerFollower() * followerPvs.huntAttackPerMetal)
            + homeCity.TraitBonuses.HuntStrengthAdjust;
        // Warrior mode adds a flat bonus on top.
        if ( this.currentHuntMode == HuntMode.Warrior ) damage += followerPvs.huntWarriorBonus;
        return damage;
    }

    /// <summary>
    /// The map's upcomingCities counter changes only when the flag actually flips, so repeated
    /// calls do not count twice.
    /// </summary>
    public void SetBuildingCity(bool buildingCity)
    {
        if (this.buildingCity != buildingCity)
        {
            this.buildingCity = buildingCity;
            if(buildingCity)
                map.upcomingCities++;
            else
                map.upcomingCities--;
        }
    }

    /// <summary>
    /// Changes the hunger level at which StatUpdate makes the follower eat.
    /// </summary>
    public void SetTargetHungerLevel(float hungerLevel)
    {
        this.hungerLevel = hungerLevel;
    }

    /// <summary>
    /// Food is taken from the follower's own stock; metal, gems, gold and obsidian are taken from
    /// city storage as truncated integers; other resources change nothing.
    /// </summary>
    public void SpendResource(Resource resource, float amount, bool showNotification, string text, float showTime = 1f, bool randomMovement = true)
    {
        switch(resource)
        {
            case Resource.Food:
                RemoveFood(amount);
                break;
            case Resource.Metal:
            case Resource.Gems:
            case Resource.Gold:
            case Resource.Obsidian:
                RemoveFromStorage(resource, amount);
                break;
        }

        if(showNotification)
            SpawnResourceNotification(resource, Prefix.Subtrakt, text, showTime, randomMovement);
    }

    /// <summary>
    /// Unlike SpendResource, food is added to city storage rather than to personal food; both paths
    /// truncate the amount to an integer.
    /// </summary>
    public void AddResource(Resource resource, float amount, bool showNotification, string text, float showTime = 1f, bool randomMovement = true)
    {
        switch(resource)
        {
            case Resource.Food:
                homeCity.cProps.storage.AddFood( (int) amount );
                break;
            case Resource.Metal:
            case Resource.Gems:
            case Resource.Gold:
            case Resource.Obsidian:
                AddDirectlyToStorage(resource, amount);
                // Mined materials are also reported to storage as gained mining material.
                this.homeCity.cProps.storage.GainedMiningMaterial(amount);
                break;
        }

        if(showNotification)
            SpawnResourceNotification(resource, Prefix.Add, text, showTime, randomMovement);
    }

    /// <summary>
    /// Negative amounts are treated as zero; writing _food directly skips the setter's prediction
    /// bookkeeping.
    /// </summary>
    private void RemoveFood(float amount)
    {
        amount = Mathf.Max(0, amount);
        _food -= amount;

        if(_food < 0) _food = 0;
    }

    /// <summary>
    /// Casting truncates fractions, so 2.9 is stored as 2.
    /// </summary>
    private void AddDirectlyToStorage(Resource resource, float amount)
    {
        homeCity.cProps.storage.AddResource( (int)amount, resource );
    }

    private void RemoveFromStorage(Resource resource, float amount)
    {
        homeCity.cProps.storage.TakeResource( (int) amount, resource );
    }

    /// <summary>
    /// Starts the migrate cooldown again; TimeUnitUpdate counts it back up.
    /// </summary>
    public void ActivateMoveCooldown()
    {
        timeSinceMove = 0;
    }

    /// <summary>
    /// Answers whether a commandment word applies to this follower, using its stats, home tile, hut
    /// surroundings and city; words without a case log an error and return false.
    /// </summary>
    public bool IsApplicable(Word property)
    {
        switch(property)
        {
            case Word.Unassigned:
                return false;
            case Word.Food:
                // The threshold is foodMax times (1 minus starvingPercentage); with 20 and 0.25,
                // food above 15 qualifies.
                return food > (Values.storage.foodMax - (Values.storage.foodMax * Values.follower.starvingPercentage));
            case Word.Metals:
            case Word.Gems:
            case Word.Gold:
            case Word.Obsidian:
            {
                // Maps the word to its storage resource and ore type so one check covers all four.
                Smooth.Algebraics.Tuple<Resource, OreType> tuple = (
                      property == Word.Metals   ? Smooth.Algebraics.Tuple.Create(Resource.Metal,   OreType.Metal   )
                    : property == Word.Gems     ? Smooth.Algebraics.Tuple.Create(Resource.Gems,    OreType.Gem     )
                    : property == Word.Gold     ? Smooth.Algebraics.Tuple.Create(Resource.Gold,    OreType.Gold    )
                    : property == Word.Obsidian ? Smooth.Algebraics.Tuple.Create(Resource.Obsidian,OreType.Obsidian)
                    : Smooth.Algebraics.Tuple.Create(Resource.Undefined, OreType.NoOre)
                    );
                // Holds when the city stores some of the resource or matching ore lies within city
                // influence range of the hut's tile.
                return (homeCity.cProps.storage.GetResourceAmount(tuple._1) > 0f) || Map.current.TileCloseToOre( homeHut.centerTile, tuple._2, Values.map.cityInfluenceRange, this.island );
            }
            case Word.Desert:
                return homeTile.type == Tile.Type.Desert;
            case Word.Jungle:
                return homeTile.type == Tile.Type.DryJungle || homeTile.type == Tile.Type.Jungle;
            case Word.Savannah:
                return homeTile.type == Tile.Type.Savannah;
            case Word.Overfed:
                // Negative hunger is the overfed state used by the hunger update in StatUpdate.
                return hunger < 0;
            case Word.Hungry:
                return hunger >= hungerLevel;
            case Word.Young:
                return age < adulthoodAge;
            case Word.MiddleAged:
                return age >= adulthoodAge && age < retirementAge;
            case Word.Old:
                return age >= retirementAge;
            case Word.Birth:
                return children.Count > 0;
            case Word.Antelope:
            case Word.Lion:
            case Word.Ostrich:
            case Word.Hyena:
            case Word.Hippo:
            {
                if(!homeHut) return false;
                return map.TileInRangeOfAnimalTypeByWord( homeHut.centerTile, property );
            }
            case Word.Death:
                return isCloseToDeath;
            case Word.Farm:
            {
                // Holds once the city's influence contains at least the required number of farms.
                if(homeCity.influence.farms.Count >= Values.commandment.buildingsRequiredForCheck) {
                    return true;
                }
                return false;
            }
            case Word.Socialise:
                return socialActiveness >= Values.follower.socialActivnessSocialAmount;
            case Word.Fish:
                if(!homeHut) return false;
                return map.TileInRangeOfFish( homeHut.centerTile );
            case Word.Ocean:
            case Word.Coast:
                return homeCity.HasHarbor;
            case Word.Volcanic:
                return homeTile.type == Tile.Type.Volcanic;
            case Word.Berries:
                return BerryBushValues.IsFollowerInRange( this );
            case Word.All:
                return true;
        }
        
        // Reached only for words with no case above.
        Debug.LogErrorFormat( this, "{0} not implemented in IsApplicable", property );
        return false;
    }

    #region Static

    /// <summary>
    /// Builds a follower for loading from the prefab on the map held by the SaveDataContext; the
    /// cast requires the context to be one.
    /// </summary>
    public static Follower Create(SerializationContext context) {
        var data = (SaveDataContext) context.Context;
        return PrefabHelper.Spawn<Follower>(data.map.followerPrefab);
    }

    #endregion

    /// <summary>
    /// Runs each time unit: social activeness decays, a follower at sea is checked against water
    /// dangers, the move cooldown counts up, and both motivations advance.
    /// </summary>
    public void TimeUnitUpdate()
    {
        socialActiveness -= Values.follower.socialActivenessDeacrease;

        // A water danger collision is only logged here.
        if(this.followerAnimation && !this.followerAnimation.IsOnLand)
        {
            var combinedCollider = GetComponent<BoxCollider>();
            var waterDangers = this.island.GetComponent<WaterDangers>();
            if(waterDangers && combinedCollider) {
                var collision = waterDangers.CollisionCheck( combinedCollider.bounds );
                if ( collision )
                {
                    Debug.Log( "collision!" );
                }
            }
        }

        // The counter stops at the cooldown so it cannot grow without bound.
        if(timeSinceMove < Values.map.followerMigrateCooldown) {
            timeSinceMove++;
        }

        this.CannibalMotivation.TimeUnitUpdate();
        this.MurderMotivation.TimeUnitUpdate();
    }

    /// <summary>
    /// Ageing, hunger and children all happen in StatUpdate.
    /// </summary>
    public void AgeUpdate()
    {
        StatUpdate();
    }

    /// <summary>
    /// Checks death limits in a fixed order, so the first match gives the cause: old age,
    /// starvation, drowning, then a flooded home.
    /// </summary>
    public bool CheckDeath()
    {
        if(!IsAlive) return true;

        // City traits shift the age limit; age must exceed it, not just reach it.
        if(age > maxAge + homeCity.TraitBonuses.FollowerMaxAgeAdjust) {
            Kill(CauseOfDeath.OldAge);
            return true;
        }

        // Starvation needs both no personal food and hunger at the maximum.
        if(food <= 0 && hunger >= hungerMax) {
            Kill(CauseOfDeath.NoFood);
            return true;
        }

        // A follower standing on or living on an unwalkable tile dies; the current tile is checked
        // before the home tile.
        if(!TileHelpers.IsWalkable(centerTile)) {
            Kill(CauseOfDeath.Drowned);
            return true;
        }
        if(!TileHelpers.IsWalkable(homeTile)) {
            Kill(CauseOfDeath.HomehutFlood);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ages each child once per call and hands children ready to move out to the city queue.
    /// </summary>
    void ChildrenStatUpdate()
    {
        var followerVs = Values.follower;
        for(int i = 0; i < children.Count; i++) {
            ChildData child = children[i];
            // Migrating children keep their age and are not queued.
            if(!child.migrating) {
                // Child age stops at maxChildAge.
                if(child.myAge < maxChildAge) child.myAge++;
                if(child.CanMoveOut) {
                    homeCity.EnqueueGrownChild(child);
                }
            }

            // The model tier changes on the exact age, so it happens in the call where the child
            // reaches notBabyAge.
            if(child.myAge == followerVs.notBabyAge) {
                child.ChangeModelTier(1);
            }
        }
    }

    /// <summary>
    /// Ageing and hunger run only while OwnWill is enabled; children update in any case.
    /// </summary>
    void StatUpdate()
    {
        if(OwnWill.Enabled) {
            var followerVs = Values.follower;
            // The first matching TheTimeless festival tier decides the yearly change: tier 1 stops
            // ageing for retired followers, tier 2 stops it for everyone, tier 3 makes followers
            // one year younger, and otherwise they age by one.
            int numberYears = 1;

            // Check if they should age slower or not
            if(homeCity.CheckFestival(MonumentType.TheTimeless, 1.ToMonumentTier())) {
                if(age >= retirementAge) numberYears = 0;
            } else if(homeCity.CheckFestival(MonumentType.TheTimeless, 2.ToMonumentTier())) {
                numberYears = 0;
            } else if(homeCity.CheckFestival(MonumentType.TheTimeless, 3.ToMonumentTier())) {
                numberYears = -1;
            }

            // The clamp keeps age from going below zero under the tier 3 festival.
            age = Mathf.Clamp(age+=numberYears, 0, int.MaxValue);
            if(IsApplicable(Word.Old)) {
                TutorialFlags.Set(TutorialFlags.Flag.OldFollower);
            }

            // Each update draws a random hunger increase from the configured range.
            var changeAmount = followerVs.hungerPerTurn.RandomValue();
            // Negative hunger means overfed. In that state the amount is scaled by
            // hungerPerTurnOverfed. Otherwise the raw random amount is added.
            hunger += hunger < 0 ? followerVs.hungerPerTurnOverfed * changeAmount : changeAmount;

            // Eating starts once hunger reaches the target hunger level.
            if(hunger >= hungerLevel) Eat();
            
            //Backup for if still hungry when starving
            if(hunger >= hungerMax && food <= 0) {
                // When fully hungry with no personal food, the follower refills from city storage
                // if any and eats again before the death check.
                if(homeCity.cProps.storage.GetResourceAmount(Resource.Food) > 0) {
                    TakeFoodFromStorage();
                    Eat();
                }
                // CheckDeath may kill the follower here; the clamp then keeps hunger from passing
                // hungerMax either way.
                CheckDeath();
                hunger = Mathf.Min(hunger, hungerMax);
            }
        }
        // Children age even when OwnWill is disabled.
        ChildrenStatUpdate();
    }

    /// <summary>
    /// Spends personal food to reduce hunger; when food runs short all of it is used and hunger
    /// drops only in proportion.
    /// </summary>
    private void Eat()
    {
        var followerVs = Values.follower;
        // The cost per hunger point includes each child's share and the city's food trait
        // adjustment.
        var foodPerTurn = followerVs.foodPerHunger + ChildrenFoodPerHunger + homeCity.TraitBonuses.NeedFoodAdjust;
        // Example: hunger 4 and cost 2 need 8 food; with only 5 food, foodError is -3.
        var foodNeeded = hunger * foodPerTurn;
        var foodError = food - foodNeeded;
        var foodTaken = foodError < 0 ? food : foodNeeded;
        // Continuing the example, all 5 food are taken and food is set to 0 through the setter.
        food = Mathf.Max(0, foodError);

        // Hunger falls by food taken divided by cost, 5 divided by 2, so 4 becomes 1.5.
        hunger -= foodTaken / foodPerTurn;
    }

    /// <summary>
    /// Counts up by one per call until the regeneration threshold, including the city's training
    /// adjustment, is reached.
    /// </summary>
    public void UpdateWarriorCooldown()
    {
        if(warCooldown < Values.follower.WarriorRegenerateTimeUnits + homeCity.TraitBonuses.WarriorTrainingAdjust) {
            warCooldown++;
        }
    }

    /// <summary>
    /// Called after a warrior is sent, so CanSendWarrior is false until the count is rebuilt.
    /// </summary>
    public void ResetWarriorCooldown()
    {
        warCooldown = 0;
    }

    /// <summary>
    /// Jumps straight to the threshold, making the follower available as a warrior at once.
    /// </summary>
    public void InstantRefreshWarrior()
    {
        warCooldown = Values.follower.WarriorRegenerateTimeUnits + homeCity.TraitBonuses.WarriorTrainingAdjust;
    }
}
