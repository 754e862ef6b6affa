/*
 * Represents a lightweight follower with one Model. Init, or loading, spawns the matching model
 * prefab. The saved fields describe its errand: home city, trade deal, enemy or diplomacy partner,
 * and billboard task. Saving maps protobuf members directly onto the GameObject's name and local
 * transform, and Create spawns a fresh prefab for the loader to fill. After loading, the model and
 * billboard come back at once, but the agent's orders wait until the whole world has loaded.
 * Highlighting is tracked per cause, so several systems can show the selection mark independently.
 */
using System.Collections.Generic;
using ProtoBuf;
using Sylatro;
using UnityEngine;

/// <summary>
/// A follower sent out on one errand (trader, warrior, diplomat, priest, midwife, child, ...),
/// driven by a SimpleFollowerAgent on the same object. Its model is spawned from modelPrefabs by
/// Model; it is saved as a shared reference like Follower.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class SimpleFollower : MonoBehaviour, IFollower, IActionPerformer
{
    /// <summary>
    /// Saved in member 4 as its numeric value. Reordering or inserting values therefore changes
    /// what existing saves load as.
    /// </summary>
    public enum Model
    {
        Trader,
        Cow,
        TradeBoat,
        FishBoat,
        Warrior,
        General,
        Priest,
        Diplomat,
        Heckler,
        Socialiser,
        Midwife,
        Distributor,
        Child
    }

    [Tooltip("One model per Model value, in the order of the enum; each carries a FollowerAnimation.")]
    [SerializeField]
    private GameObject[] modelPrefabs;
    [SerializeField]
    private SFBillboard billboard;
    [SerializeField]
    private GameObject selectNotification;
    [SerializeField]
    private GameObject tweenedNotificationPrefab;
    [SerializeField]
    private float tweenedNotificationScale = 3f;

    public Transform tutorialFocus;

    #region Saved state

    /// <summary>
    /// Name, local position and local rotation are saved through these properties, so loading
    /// writes them straight onto the spawned GameObject.
    /// </summary>
    [ProtoMember(1)]
    private string objectName
    {
        get { return gameObject.name; }
        set { gameObject.name = value; }
    }
    [ProtoMember(2)]
    private Vector3 objectPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }
    [ProtoMember(3)]
    private Quaternion objectRotation
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    [ProtoMember(4)]
    private Model model;
    public Model followerType => model;

    [ProtoMember(5)]
    private City homeCity;
    [ProtoMember(6)]
    public Tile centerTile { get; set; }
    [ProtoMember(7)]
    public bool isClaimed { get; set; }
    /// <summary>
    /// Stays Undefined unless Init receives a resource. For a cow, it chooses the trade detail that
    /// is shown.
    /// </summary>
    [ProtoMember(8)]
    private Resource resource = Resource.Undefined;
    [ProtoMember(9)]
    private string nameKey;

    /// <summary>
    /// Also fetched in Awake from the same GameObject.
    /// </summary>
    [ProtoMember(10)]
    public SimpleFollowerAgent agent;

    [ProtoMember(11)]
    public bool CanBeSelected { get; set; } = true;

    [ProtoMember(12)]
    public City OtherCity { get; private set; }
    [ProtoMember(13)]
    public bool IsWarLeader { get; set; }
    [ProtoMember(14)]
    public ReasonForWar reasonForWar;

    /// <summary>
    /// AsReference keeps a deal that other objects also hold as a single shared instance after
    /// loading.
    /// </summary>
    [ProtoMember(15, AsReference = true)]
    public TradeDeal TradeDeal { get; private set; }
    [ProtoMember(16)]
    public bool IsBuying { get; private set; }

    [ProtoMember(17)]
    public bool WantAlliance { get; private set; }
    [ProtoMember(18)]
    public bool IsDiplomatStarter { get; private set; }

    /// <summary>
    /// Kept so OnDeserialized can restore the billboard; None means no billboard was ever set.
    /// </summary>
    [ProtoMember(19)]
    private SFBillboard.Task billboardTask = SFBillboard.Task.None;

    #endregion

    private Island _island;
    /// <summary>
    /// Once a center tile is set, that tile's island is used. The island given to Init is only the
    /// fallback.
    /// </summary>
    public Island island => centerTile != null ? centerTile.island : _island;

    public FollowerAnimation followerAnimation { get; private set; }
    AnimationBase IWalkable.animation => followerAnimation;
    GameObject IWalkable.gameObject => gameObject;

    public int GetMaxTimeUnits { get { return 0; } }
    public int TimeUnits { get { return 1; } }

    /// <summary>
    /// A priest sent while its city celebrates a festival.
    /// </summary>
    public bool IsFestivalPriest => model == Model.Priest && !IsWarLeader && homeCity != null && homeCity.Festival.Value;

    /// <summary>
    /// Example: Model.Midwife with no nameKey gives SIMPLEFOLLOWER_NAME_MIDWIFE.
    /// </summary>
    public string GetNameKey => string.IsNullOrEmpty(nameKey) ? string.Format("SIMPLEFOLLOWER_NAME_{0}", model.ToString().ToUpper()) : nameKey;
    public string GetActionKey => GetActionKeyByModel(model);

    private bool activeSimpleFollower;
    public bool isActiveSimpleFollower
    {
        get { return activeSimpleFollower; }
        set
        {
            // The home city is highlighted together with the follower, so selecting the follower
            // also marks its city.
            HighlightFollower(Follower.HighlightedBy.FollowerSelection, value);
            if (homeCity) homeCity.HighlightCity(City.HighlightedBy.OneShotPopup, value);
            activeSimpleFollower = value;
        }
    }

    /// <summary>
    /// Each cause appears here at most once. Repeated highlight calls from one cause therefore need
    /// only one unhighlight.
    /// </summary>
    private readonly List<Follower.HighlightedBy> highlightedBy = new List<Follower.HighlightedBy>();
    private GameObject modelObject;

    /// <summary>
    /// Builds the instance that loading fills: a spawned copy of simpleFollowerPrefab, taken from
    /// the map in the SaveDataContext.
    /// </summary>
    public static SimpleFollower Create(SerializationContext context)
    {
        var data = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<SimpleFollower>(data.map.simpleFollowerPrefab);
    }

    private void Awake()
    {
        // Fetched in Awake so the agent is already set when RestoreOrders calls it after loading.
        agent = GetComponent<SimpleFollowerAgent>();
    }

    /// <summary>
    /// Sets the errand up and spawns its model. lookAt, if given, is what it turns to; nameKey, if
    /// given, replaces the model's name.
    /// </summary>
    public void Init(Model model, City city, Tile tile, Island island, Resource resource = Resource.Undefined, ITarget lookAt = null, string nameKey = "")
    {
        this.model = model;
        homeCity = city;
        centerTile = tile;
        _island = island;
        this.resource = resource;
        this.nameKey = nameKey;

        // The model has to exist before the look-at turn, because the turn uses its
        // FollowerAnimation.
        SpawnModel();

        if (lookAt != null && followerAnimation)
        {
            // Turns toward the point of the target's center tile, and only when the model has a
            // FollowerAnimation.
            followerAnimation.LookToPoint(lookAt.centerTile.point);
        }
    }

    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        SpawnModel();
        if (billboardTask != SFBillboard.Task.None) SetBillboard(billboardTask);
        // Its orders are restored once the whole world is: they may lead to an island that is
        // still being loaded.
        Map.current.OnWorldDeserializesationFinished += RestoreOrders;
    }

    private void RestoreOrders()
    {
        // Unsubscribes first, so the orders are restored only once even if the event is raised
        // again.
        Map.current.OnWorldDeserializesationFinished -= RestoreOrders;
        agent.OnDeserialized();
    }

    private void SpawnModel()
    {
        // Destroys any earlier model, so a repeated call replaces the model instead of adding a
        // second one.
        if (modelObject) Destroy(modelObject);

        // Parented without keeping its world position, so the model keeps the prefab's local
        // placement under the follower.
        modelObject = Instantiate(modelPrefabs[(int)model], transform, false);
        followerAnimation = modelObject.GetComponent<FollowerAnimation>();
        if (followerAnimation) followerAnimation.Init(transform);

        if (model == Model.Cow)
        {
            var cowDetails = modelObject.GetComponentInChildren<CowDetails>();
            // Only cows show a trade detail, and it is chosen by the resource they carry.
            if (cowDetails) cowDetails.SetCowTradeDetail(resource);
        }
    }

    public City GetCity()
    {
        return homeCity;
    }

    /// <summary>
    /// Moves the follower to another home city, as a child does when its parent migrates.
    /// </summary>
    public void SetCity(City city)
    {
        homeCity = city;
    }

    public string GetActionKeyByModel(Model model)
    {
        return string.Format("SIMPLEFOLLOWER_ACTION_{0}", model.ToString().ToUpper());
    }

    public void SetBillboard(SFBillboard.Task task)
    {
        // Stored even when there is no billboard object, so the task is saved and reapplied after
        // loading.
        billboardTask = task;
        if (billboard)
        {
            billboard.gameObject.SetActive(true);
            billboard.Set(task, homeCity);
        }
    }

    public void SetTradeValues(bool isBuying, TradeDeal tradeDeal)
    {
        IsBuying = isBuying;
        TradeDeal = tradeDeal;
        // For a buyer, the other city is tradeCityB; for a seller, it is tradeCityA.
        OtherCity = isBuying ? tradeDeal.tradeCityB : tradeDeal.tradeCityA;
    }

    public void SetWarriorValues(City enemyCity)
    {
        OtherCity = enemyCity;
    }

    public void SetDiplomatValues(City otherCity, bool isStarter, bool wantAlliance)
    {
        OtherCity = otherCity;
        IsDiplomatStarter = isStarter;
        WantAlliance = wantAlliance;
    }

    public void SnapTo()
    {
        var cameraInstance = CameraController.instance;
        if (cameraInstance != null) cameraInstance.TeleportTo(transform.position);
    }

    /// <summary>
    /// The selection mark shows while any cause highlights the follower.
    /// </summary>
    public void HighlightFollower(Follower.HighlightedBy highlightingObject, bool highlight = true)
    {
        if (highlight)
        {
            if (!highlightedBy.Contains(highlightingObject)) highlightedBy.Add(highlightingObject);
        }
        else
        {
            highlightedBy.Remove(highlightingObject);
        }
        // Shown while at least one cause remains. For example, with two causes highlighting,
        // removing one still leaves the mark on.
        if (selectNotification) selectNotification.SetActive(highlightedBy.Count > 0);
    }

    public void SpawnResourceNotification(Resource resource, Prefix prefix, string text = "", float showTime = 1f, bool randomMovement = true)
    {
        NotificationType type;
        // Only these five resources have notification types. Any other resource returns without
        // spawning anything.
        switch (resource)
        {
            case Resource.Food: type = NotificationType.Food; break;
            case Resource.Metal: type = NotificationType.Metal; break;
            case Resource.Gems: type = NotificationType.Gems; break;
            case Resource.Gold: type = NotificationType.Gold; break;
            case Resource.Obsidian: type = NotificationType.Obsidian; break;
            default: return;
        }

        var tweenNotif = PrefabHelper.Spawn<TweenedNotification>(tweenedNotificationPrefab, transform);
        tweenNotif.transform.localScale = Vector3.one * tweenedNotificationScale;
        tweenNotif.Show(type, prefix, true, showTime, text, randomMovement, string.IsNullOrEmpty(text) ? 0.5f : 1f);
    }
}
