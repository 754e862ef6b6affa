/*
 * Tracks one fish school's stock of food packages, the work time fishers have booked against it,
 * and how fast it refills, and saves all of it through protobuf. Each age update first recovers
 * the refill multiplier toward 1 and then either counts down a refill block or adds packages
 * through a fractional buffer. Catching and destroying take packages and release the matching
 * reservation; feeding and fishing move the multiplier within the configured clamp. Every change
 * to the package count goes through the currentFoodPackages setter, which caps the count and
 * redraws the fish and seagull objects. Init sets up a new school; OnDeserialized redoes only the
 * visuals after loading.
 */
using UnityEngine;
using ProtoBuf;
using Smooth.Collections;
using TechTree;

[ProtoContract(AsReferenceDefault = true)]
public class FishSchool : MonoBehaviour, ITarget, IClaimable {

    /// <summary>
    /// Backing field for currentFoodPackages; set it through the property so the cap and the visual
    /// refresh are applied.
    /// </summary>
    [ProtoMember(1)]
    int _currentFoodPackages;
    [System.NonSerialized] [ProtoMember(2)]
    public int spawnPosIndex;

    [ProtoMember(3)]
    Tile tile;
    /// <summary>
    /// Age updates left before refilling resumes; any value above zero means blocked.
    /// </summary>
    [ProtoMember(4)]
    int blockForAges;

    /// <summary>
    /// Fractional packages carried between age updates until at least one whole package can be
    /// added.
    /// </summary>
    [ProtoMember(5)]
    float foodPackageAddBuffer;
    [ProtoMember(6)]
    float replenishMultiplier;

    [ProtoMember(7)]
    public int reservedWorkTime { get; private set; }
    [ProtoMember(8)]
    public bool restricted { get; private set; }

    /// <summary>
    /// Packages not yet booked by a ReserveWorkTime call.
    /// </summary>
    public int availableWorkTime { get { return currentFoodPackages - reservedWorkTime; } }
    public float debugGetReplenishMultiplier { get { return replenishMultiplier; } }

    /// <summary>
    /// Name and local transform are saved through these properties, so loading writes them straight
    /// back onto the spawned object.
    /// </summary>
    [ProtoMember(9)]
    string objectName
    {
        get { return gameObject.name; }
        set { gameObject.name = value; }
    }
    [ProtoMember(10)]
    Vector3 objectPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }
    [ProtoMember(11)]
    Quaternion objectRotation
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }
    [ProtoMember(12)]
    public bool isClaimed { get; set; }

    /// <summary>
    /// Protobuf factory: a loaded school is spawned from the map's prefab into the fish folder,
    /// then its members are filled in.
    /// </summary>
    public static FishSchool Create(ProtoBuf.SerializationContext context)
    {
        SaveDataContext saveData = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<FishSchool>(saveData.map.fishSchoolPrefab, saveData.map.fishFolder);
    }

    public void Init(int foodPackages, Tile closeToSeaTile)
    {
        tile = closeToSeaTile;
        foodPackageAddBuffer = 0f;
        currentFoodPackages = foodPackages;
        blockForAges = 0;
        restricted = false;
        replenishMultiplier = 1f;

        // Shuffling the seagull array changes which seagulls appear at low stock, because objects
        // are switched on from the start of the array.
        seagullsVisualObjects.Shuffle();
        RandomizeVisualRotations();
        UpdateVisualsToFoodAmount();
    }

    public void OnDeserialized()
    {
        seagullsVisualObjects.Shuffle();
        RandomizeVisualRotations();
        UpdateVisualsToFoodAmount();
    }

    public int currentFoodPackages
    {
        get { return _currentFoodPackages; }
        set
        {
            // Caps at the maximum but not at zero; callers take away only what
            // AttemptGetFoodPackages allows.
            _currentFoodPackages = Mathf.Min(value, IslandFishManager.values.maxFoodPackages);
            UpdateVisualsToFoodAmount();
        }
    }

    public void AgeUpdate()
    {
        UpdateReplenishFish();
    }

    void UpdateReplenishFish()
    {
        // A school with booked work time neither refills nor recovers its multiplier until the
        // reservation is released.
        if (reservedWorkTime > 0) { return; }

        AttemptRecoverReplenishMultiplier();

        if (IsReplenishBlocked)
        {
            blockForAges--;
            // Ending a block grants one package at once, then returns; normal refilling starts on
            // the next age update.
            if (!IsReplenishBlocked) //just got unblocked
            {
                AddFoodPackages(false, 1);
            }
            return;
        }

        if (currentFoodPackages < IslandFishManager.values.maxFoodPackages)
        {
            AddFoodPackages(true);
        }
    }

    void AddFoodPackages(bool byAgeAmount, int customAmount = 0)
    {
        if (byAgeAmount)
        {
            foodPackageAddBuffer += IslandFishManager.values.foodPackageIncreasePerAge *
                (replenishMultiplier + TechBonus.GetBonus(TechBonusID.FishReplenish));

            // Needs strictly more than one: with increase 1 and multiplier 1, the first age leaves
            // the buffer at 1.0 and adds nothing; the second reaches 2.0, adds 2 and keeps 0.
            if (foodPackageAddBuffer > 1f)
            {
                int packageAdd = Mathf.FloorToInt(foodPackageAddBuffer);
                foodPackageAddBuffer = foodPackageAddBuffer % 1f;

                currentFoodPackages = Mathf.Min(currentFoodPackages + packageAdd, IslandFishManager.values.maxFoodPackages);
            }
        }
        else if (customAmount != 0)
        {
            currentFoodPackages = Mathf.Min(currentFoodPackages + customAmount, IslandFishManager.values.maxFoodPackages);
        }
    }

    [SerializeField] GameObject[] fishVisualObjects;
    [SerializeField] GameObject[] seagullsVisualObjects;

    void RandomizeVisualRotations()
    {
        foreach (GameObject fish in fishVisualObjects)
            fish.transform.Rotate(Vector3.up, Random.Range(0f, 360f));

        foreach (GameObject seagull in seagullsVisualObjects)
            seagull.transform.Rotate(Vector3.up, Random.Range(0f, 360f));
    }

    void UpdateVisualsToFoodAmount()
    {
        // Example with 10 fish objects and a maximum of 30: 7 packages gives 0.233, so 2 objects;
        // 1 package gives 0, raised to the minimum of 1.
        float percentage = (float)currentFoodPackages / (float)IslandFishManager.values.maxFoodPackages;
        int minAmount = percentage > 0f ? 1 : 0;

        ActivateObjectsByPercentage(fishVisualObjects, percentage, minAmount);
        ActivateObjectsByPercentage(seagullsVisualObjects, percentage, minAmount);
    }

    void ActivateObjectsByPercentage(GameObject[] array, float percentage, int minCount)
    {
        // The count is taken from the fish array's length for both arrays; objects at indices
        // below it are switched on and the rest off.
        int countToActivateCount = Mathf.Max((int)(fishVisualObjects.Length * percentage), minCount);
        for (int i = 0; i < array.Length; i++)
        {
            GameObject go = array[i];
            go.SetActive(i < countToActivateCount);
        }
    }

    /// <summary>
    /// Takes at most one package and returns its food, scaled by the fisher's skill; an empty
    /// school returns 0. The reservation shrinks by what was caught, never below zero.
    /// </summary>
    public float CatchFish(Follower fishingFollower)
    {
        float amountPerPackage = Sylatro.Actions.FishAtSea.GetFoodPerUpdateByFollowerSkill(fishingFollower);

        int catchCount = AttemptGetFoodPackages(1);
        currentFoodPackages -= catchCount;
        reservedWorkTime = Mathf.Max(reservedWorkTime - catchCount, 0);

        return catchCount * amountPerPackage;
    }

    /// <summary>
    /// Destroys fish packages without giving anything
    /// </summary>
    /// <param name="amount">as big as you want. will be clamped down.</param>
    public void DestroyFish(int amount)
    {
        int packages = AttemptGetFoodPackages(amount);
        // The block is started even when no package was left to destroy.
        blockForAges = IslandFishManager.values.foodReplenishBlockAfterDestruction;
        currentFoodPackages -= packages;
        reservedWorkTime = Mathf.Max(reservedWorkTime - packages, 0);
    }

    public void FeedFish()
    {
        ChangeReplenishMultiplier(IslandFishManager.values.foodReplenishFeedingMultiplierAdd);
    }

    public int GetUpdateCountToFullyDestroy
    {
        get
        {
            // Example: 10 available packages at 3 per update needs 4 updates.
            return Mathf.CeilToInt((float)availableWorkTime / IslandFishManager.values.packagesDestroyedPerUpdate);
        }
    }

    public int GetUpdateCountToMaxReplenish
    {
        get
        {
            // Feeding actions still needed to reach the clamp maximum, rounded down; for example,
            // a gap of 0.5 and a step of 0.05 gives 10.
            return Mathf.FloorToInt((IslandFishManager.values.foodReplenishMultiplierClamp.max - replenishMultiplier) / IslandFishManager.values.foodReplenishFeedingMultiplierAdd);
        }
    }

    #region private methods

    int AttemptGetFoodPackages(int amount)
    {
        return Mathf.Min(currentFoodPackages, amount);
    }

    #endregion

    #region interface methods

    public int ReserveWorkTime(int requestedTime)
    {
        // Grants no more than the unbooked packages, so the return value can be smaller than the
        // request or zero.
        int reserved = Mathf.Min(availableWorkTime, requestedTime);
        reservedWorkTime += reserved;
        return reserved;
    }

    public void RegisterUse()
    {
        ChangeReplenishMultiplier(IslandFishManager.values.foodReplenishUseMultiplierAdd);
    }

    void AttemptRecoverReplenishMultiplier()
    {
        if (IsReplenishBlocked || replenishMultiplier == 1f) { return; }

        // Steps toward 1 from above or below by a fixed amount, and never moves while blocked.
        replenishMultiplier = Mathf.MoveTowards(replenishMultiplier, 1f, IslandFishManager.values.foodReplenishRecoveringMultiplierAdd);
    }

    void ChangeReplenishMultiplier(float change)
    {
        // Clamp returns the bound itself at a limit, so ReplenishAtMaximum can compare with ==.
        replenishMultiplier = Mathf.Clamp(replenishMultiplier + change, IslandFishManager.values.foodReplenishMultiplierClamp.min, IslandFishManager.values.foodReplenishMultiplierClamp.max);
    }

    public void ReturnReservedTime(int time)
    {
        int reserved = Mathf.Max(reservedWorkTime - time, 0);
        reservedWorkTime = reserved;
    }

    public void StartReplenishBlock(bool byOverfishing = true)
    {
        blockForAges = byOverfishing ? IslandFishManager.values.foodReplenishBlockAfterOverfishing : IslandFishManager.values.foodReplenishBlockAfterDestruction;
    }

    public void SetRestricted(bool restricted = true)
    {
        this.restricted = restricted;
        // A restricted school hides its whole GameObject along with its visuals.
        gameObject.SetActive(!restricted);
    }

    public int GetFishPackages { get { return currentFoodPackages; } }

    public bool HasFish { get { return currentFoodPackages > 0; } }
    public bool IsReplenishBlocked { get { return blockForAges > 0; } }
    public bool CanBeFishedFrom { get { return HasFish && !restricted; } }
    public bool ReplenishAtMaximum { get { return replenishMultiplier == IslandFishManager.values.foodReplenishMultiplierClamp.max; } }

    public Tile centerTile { get { return tile; } }

    #endregion

    public override string ToString()
    {
        return "Fish School (x " + centerTile.x + "  y" + centerTile.y + ")";
    }

    public void LowerFishByPercentFraction(float percent)
    {
        // The fraction of the current count is truncated: 25 packages at 0.1 removes 2 and leaves
        // 23.
        currentFoodPackages -= (int)(currentFoodPackages * percent);
    }
}
