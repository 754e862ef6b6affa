/*
 * Keeps a city's stocks of food, metal, gems, gold, obsidian and wealth as protobuf members, and
 * turns them into caps, ratios and labels. Metal, gems, gold, obsidian and wealth are capped at
 * follower count times a per-follower value from Values.storage, so those caps grow and shrink
 * with the city. Stored food has one fixed cap. AddResource and TakeResource route each Resource
 * to its own clamping code, and food goes through AddFood and RemoveFood. The City component is
 * looked up in Awake, and most members read its followers, so they must not run before Awake.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class CityStorage : MonoBehaviour
{
    [ProtoMember(2)] public int   totalMetal;
    [ProtoMember(3)] public int   totalGems;
    [ProtoMember(4)] public int totalGold;
    [ProtoMember(5)] public int totalObsidian;
    [ProtoMember(6)] public float storageFood = 0;
    [ProtoMember(7)] public float wealth;
    
    public    FollowerValues fValues;
	[SerializeField] private GameObject notificationPrefab;

    private City myCity;

    public float dualResourceLow;

    void Awake()
    {
        // Expects a City on the same GameObject; if there is none, myCity stays null and every
        // follower-based member throws.
        myCity = GetComponent<City>();
    }

	/// <summary>
	/// Counts food held by followers as well as stored food, e.g. 40 stored plus followers holding
	/// 5 and 7 gives 52.
	/// </summary>
	public float GetTotalFood
	{
		get{ return GetStorageFood + GetFollowerFood; }
	}
	public float GetStorageFood
	{
		get{ return storageFood; }
	}
	public float GetFollowerFood
	{
		get
		{
			float followerFood = 0;

			foreach(var follower in myCity.followers)
			{
				followerFood += follower.food;
			}

			return followerFood;
		}
	}

    /// <summary>
    /// Starts with an empty handler, so AddFood can raise it without a null check.
    /// </summary>
    public event System.Action<float> OnFoodGained = _ => { };

    public event System.Action<float> OnMiningMaterialAmountChanged = _ => { };
    /// <summary>
    /// Only positive amounts raise the event; zero and negative amounts are ignored.
    /// </summary>
    public void GainedMiningMaterial(float amount)
    {
        if (OnMiningMaterialAmountChanged != null && amount > 0)
        {
            OnMiningMaterialAmountChanged(amount);
        }
    }

    /// <summary>
    /// Integer division rounds down, e.g. 10 metal over 3 followers gives 3; a city with no
    /// followers gives 0 instead of dividing by zero.
    /// </summary>
    public int GetMetalsPerFollower()
    {
        return myCity.followers.Count > 0 ? totalMetal / myCity.followers.Count : 0;
    }
    public int GetTotalGems
    {
        get{return totalGems;}
    }
    public int GetTotalGold
    {
        get{return totalGold;}
    }
    public int GetTotalObsidian
    {
        get{return totalObsidian;}
    }

    /// <summary>
    /// Adds to one stock and clamps it between 0 and its follower-based cap, so a negative amount
    /// withdraws without going below zero. With no followers every cap is 0, so the stock is set to
    /// 0. A resource without a case, such as Undefined, is ignored.
    /// </summary>
    public void AddResource(int amount, Resource resource)
    {
        switch (resource)
        {
            case Resource.Food:
			    AddFood(amount);
                break;

            case Resource.Metal:
                // Example: 8 followers with metalMax 5 give a cap of 40, so holding 35 and adding
                // 10 leaves 40.
                totalMetal = Mathf.Clamp(totalMetal + amount, 0, (int)MetalMax);
                break;

            case Resource.Gems:
                totalGems = Mathf.Clamp(totalGems + amount, 0, (int)GemsMax);
                break;

            case Resource.Gold:
                totalGold = Mathf.Clamp(totalGold + amount, 0, (int)GoldMax);
                break;

            case Resource.Obsidian:
                totalObsidian = Mathf.Clamp(totalObsidian + amount, 0, (int)ObsidianMax);
                break;

            case Resource.Wealth:
                wealth = Mathf.Clamp(wealth + amount, 0, (int)WealthMax);
                break;
        }
    }

	/// <summary>
	/// A negative amount counts as zero for the city store, and the store is capped at
	/// maxStoredFoodInCity. The event reports the whole amount offered, even when the cap takes
	/// only part of it.
	/// </summary>
	public void AddFood(float amount)
	{
        var gain = Mathf.Max(0, amount);
		storageFood = Mathf.Clamp(storageFood + gain, 0, Values.storage.maxStoredFoodInCity);
        if (gain > 0)
        {
            OnFoodGained(gain);
        }

		// The first locked hut gets the amount exactly as passed in, so lockedHuts must hold at
		// least one entry.
		myCity.lockedHuts[0].AddFood(amount);
	}
    
	/// <summary>
	/// Returns how much food actually left the store, never more than was stored. Example: with 30
	/// stored and 50 asked, remaining is -20, removed is 50 - 20 = 30, and the store ends at 0. A
	/// negative request removes nothing.
	/// </summary>
	public float RemoveFood(float amount)
	{
        var absAmount      = Mathf.Max(0, amount);
        var remainingFood  = storageFood - absAmount;
		var removedFood    = remainingFood < 0 ? absAmount - Mathf.Abs(remainingFood) : absAmount;
		storageFood        = Mathf.Max(0, remainingFood);
        return              removedFood;
	}

    /// <summary>
    /// Returns the amount actually taken, which is less than asked when the stock runs out. Each
    /// branch reads the stock, floors it at 0 after subtracting, and returns the difference. Food
    /// and wealth results are truncated to int.
    /// </summary>
    public int TakeResource(int amount, Resource resource)
    {
        var takenAmount = 0;
        switch (resource)
        {
            case Resource.Food:
				return (int)RemoveFood(amount);

            case Resource.Metal:
                var previousMetal = totalMetal;
                totalMetal        = Mathf.Max(totalMetal - amount, 0);
                return previousMetal - totalMetal;

            case Resource.Gems:
                var previousGems = totalGems;
                totalGems        = Mathf.Max(totalGems - amount, 0);
                return previousGems - totalGems;

            case Resource.Gold:
                var previousGold = totalGold;
                totalGold        = Mathf.Max(totalGold - amount, 0);
                return previousGold - totalGold;

            case Resource.Obsidian:
                var previousObsidian = totalObsidian;
                totalObsidian        = Mathf.Max(totalObsidian - amount, 0);
                return previousObsidian - totalObsidian;

            case Resource.Wealth:
                var previousWealth = wealth;
                wealth = Mathf.Max(wealth - amount, 0f);
                return (int)(previousWealth - wealth);

            default:

                // GetResourceAmount covers the same six resources as the cases above, so here it
                // logs an error and returns 0. That is below 100, so trade desire is raised before
                // 0 is returned.
                if(GetResourceAmount(resource) < 100)
                {
                    myCity.cProps.trade.IncreaseTradeDesire(resource, false);
                }
                
                return takenAmount;
        }
    }
    public int GetWealth
    {
        get { return (int)wealth;}
    }
    /// <summary>
    /// Average of metal and wealth, capped at ProductionMax, e.g. 40 metal and 20 wealth give 30.
    /// </summary>
    public float GetProduction()
    {
        float metal = this.totalMetal, wealth = this.wealth;
        return Mathf.Clamp((metal + wealth) / 2f, 0, ProductionMax);
    }
    /// <summary>
    /// Average of all food, followers' food included, and gems, capped at ProsperityMax.
    /// </summary>
    public float GetProsperity()
    {
        float food = this.GetTotalFood,gems = this.GetTotalGems;
        return Mathf.Clamp((food + gems) / 2f, 0, ProsperityMax);
    }

	/// <summary>
	/// Per-follower cap times follower count; the four caps below follow the same pattern.
	/// </summary>
	public float MetalMax
	{
		get{ return myCity.followers.Count * Values.storage.metalMax;}
	}

    public float GemsMax
    {
        get{ return myCity.followers.Count * Values.storage.gemsMax;}
    }
    
	public float GoldMax
	{
		get{ return myCity.followers.Count * Values.storage.goldMax;}
	}

	public float ObsidianMax
	{
		get{ return myCity.followers.Count * Values.storage.obsidianMax;}
	}

	public float WealthMax
	{
		get{ return myCity.followers.Count * Values.storage.wealthMax;}
	}

	public float ProductionMax
	{
		get{ return (MetalMax + WealthMax) / 2;}
	}

    /// <summary>
    /// Built from the current stored food, not from a food cap, so this cap rises and falls with
    /// the store.
    /// </summary>
    public float ProsperityMax
    {
        get { return (storageFood + GemsMax) / 2; }
    }

	public float ExpertiseMax
	{
		get{ return (ProsperityMax + ProductionMax) / 2;}
	}

    /// <summary>
    /// Food here is stored food only, without followers' food; wealth comes back truncated through
    /// GetWealth.
    /// </summary>
    public float GetResourceAmount(Resource resourceType)
    {
        switch(resourceType)
        {
            case Resource.Food:
                return this.GetStorageFood;

            case Resource.Metal:
                return this.totalMetal;

            case Resource.Gems:
                return this.GetTotalGems;

            case Resource.Gold:
                return this.GetTotalGold;

            case Resource.Obsidian:
                return this.GetTotalObsidian;

            case Resource.Wealth:
                return this.GetWealth;

            default:
                Debug.LogErrorFormat("Couldn't find resource amount for {0}", resourceType);
                return 0;
        }
    }

    /// <summary>
    /// Ratio of stock to cap, clamped to 0..1. A city with no followers returns 0, which also keeps
    /// the follower-based caps below from being zero.
    /// </summary>
    public float GetCityResourcePercentage(Resource resource)
    {
        if(this.myCity.followers.Count == 0)
        {
            return 0;
        }

        // Food is measured against the fixed store cap and returned without the final clamp.
        if(resource == Resource.Food)
        {
            return this.storageFood / MaxFood;
        }

        float total = 0;

        // Each follower adds the same city-wide ratio, and the sum is then divided by the count,
        // so the result is that ratio. Example: 3 followers with 30 metal and a cap of 60 add 0.5
        // three times, and 1.5 / 3 = 0.5. A resource with no case leaves the total at 0.
        foreach(var follower in this.myCity.followers)
        {
            switch (resource)
            {
                case Resource.Metal:
                    total += (this.totalMetal) / (this.MetalMax);
                    break;

                case Resource.Gems:
                    total += (this.totalGems) / (this.GemsMax);
                    break;

                case Resource.Gold:
                    total += (this.totalGold) / (this.GoldMax);
                    break;

                case Resource.Obsidian:
                    total += (this.totalObsidian) / (this.ObsidianMax);
                    break;

                case Resource.Wealth:
                    total += (this.wealth) / (this.WealthMax);
                    break;
            }
        }

        return Mathf.Clamp01(total / this.myCity.followers.Count);
    }

    public float GetTotalResourceAmounts()
    {
        // Sums every stock, followers' food included; wealth is truncated to int first.
        return GetTotalFood + totalMetal + GetTotalGems + GetTotalGold + GetTotalObsidian + GetWealth;
    }

    /// <summary>
    /// Cap for the current follower count plus the tech-tree storage bonus, which is computed from
    /// that cap. Food uses the fixed store cap, and a resource without a case starts from 0.
    /// </summary>
    public float GetMaxResourceFollowerBased(Resource resourceType)
    {
        float maxResourceCount = 0;
        switch(resourceType)
        {
            case Resource.Food:
                maxResourceCount = MaxFood;
                break;

            case Resource.Metal:
                maxResourceCount = MetalMax;
                break;

            case Resource.Gems:
                maxResourceCount = GemsMax;
                break;

            case Resource.Gold:
                maxResourceCount = GoldMax;
                break;

            case Resource.Obsidian:
                maxResourceCount = ObsidianMax;
                break;

            case Resource.Wealth:
                maxResourceCount = WealthMax;
                break;
        }

        return maxResourceCount + TechTree.Bonuses.StorageSpaceIncrease(maxResourceCount);
    }

    /// <summary>
    /// Works like GetMaxResourceFollowerBased but for a city at Values.map.followerCap followers.
    /// Food here uses the per-follower foodMax, not maxStoredFoodInCity.
    /// </summary>
    public float GetMaxResourceTotal(Resource resourceType)
    {
        float maxResourceCount = 0;
        switch(resourceType)
        {
            case Resource.Food:
                maxResourceCount = Values.map.followerCap * Values.storage.foodMax;
                break;

            case Resource.Metal:
                maxResourceCount = Values.map.followerCap * Values.storage.metalMax;
                break;

            case Resource.Gems:
                maxResourceCount = Values.map.followerCap * Values.storage.gemsMax;
                break;

            case Resource.Gold:
                maxResourceCount = Values.map.followerCap * Values.storage.goldMax;
                break;

            case Resource.Obsidian:
                maxResourceCount = Values.map.followerCap * Values.storage.obsidianMax;
                break;

            case Resource.Wealth:
                maxResourceCount = Values.map.followerCap * Values.storage.wealthMax;
                break;
        }

        return maxResourceCount + TechTree.Bonuses.StorageSpaceIncrease(maxResourceCount);
    }

    public bool IsAmountAboveSatisfied(float amount, Resource resourceType)
    {
        float maxResourceCount = GetMaxResourceFollowerBased(resourceType);

        // A zero cap returns false instead of dividing.
        if(maxResourceCount == 0)
        {
            return false;
        }

        float percentage = amount / maxResourceCount;

        return percentage >= Values.storage.satisfiedPercentage;
    }

    public bool IsAmountAboveAbundant(float amount, Resource resourceType)
    {
        float maxResourceCount = GetMaxResourceFollowerBased(resourceType);

        if(maxResourceCount == 0)
        {
            return false;
        }

        float percentage = amount / maxResourceCount;

        return percentage >= Values.storage.abundancePercentage;
    }

    public bool IsResourceAboveAbundant(Resource resource)
    {
        // Compares the current stock with the follower-based cap plus its bonus.
        return (GetResourceAmount(resource) / GetMaxResourceFollowerBased(resource)) >= Values.storage.abundancePercentage;
    }

    public bool HaveNumResourcesInAbundence(int count)
    {
        // Counts the enum's members other than the two skipped ones; e.g. a count of 2 is met once
        // any two of them are abundant.
        var numResources = 0;
        // Food is skipped because its cap is not follower-based like the other stocks, and
        // Undefined because nothing is stored under it.
        foreach (Resource resource in System.Enum.GetValues(typeof(Resource)))
        {
            if (resource != Resource.Food && resource != Resource.Undefined && IsResourceAboveAbundant(resource))
            {
                numResources += 1;
            }
        }
        return numResources >= count;
    }

    public bool IsResourceAboveSatisfied(Resource resource, bool underTradeCommandment = false)
    {
        // Under the trade commandment, its own threshold replaces the normal satisfied threshold.
        float satisfiedPercent = underTradeCommandment ? Values.storage.satisfiedUnderCommandmentPercentage : Values.storage.satisfiedPercentage;        

        return (GetResourceAmount(resource) / GetMaxResourceFollowerBased(resource)) >= satisfiedPercent;
    }

	public bool HasMaxFood
	{
		// Exact equality works because AddFood clamps an overflowing store to exactly
		// maxStoredFoodInCity.
		get{ return storageFood == MaxFood;}
	}

    public bool Has75PercentFood
    {
        get { return storageFood >= MaxFood * 0.75f; }
    }

    /// <summary>
    /// Static, because the food cap is one global value that does not depend on the city or its
    /// followers.
    /// </summary>
    public static float MaxFood
    {
        get { return Values.storage.maxStoredFoodInCity; }
    }

    static string[] resAmountLevelLabels = new string[] {
        "RESOURCE_LEVEL_LOW",
        "RESOURCE_LEVEL_MED",
        "RESOURCE_LEVEL_HIGH"
    };

	/// <summary>
	/// Checks zero first, then below the satisfied threshold, then above the abundance threshold;
	/// everything else gets the medium label.
	/// </summary>
	public static string GetResourceLabelByPercentage(float percentage)
	{
		if(percentage == 0)
			return LocalizationUtility.GetTextValue("RESOURCE_LEVEL_NONE");
		if(percentage < Values.storage.satisfiedPercentage)
			return LocalizationUtility.GetTextValue(resAmountLevelLabels[0]);
		else if(percentage > Values.storage.abundancePercentage)
			return LocalizationUtility.GetTextValue(resAmountLevelLabels[2]);

		return LocalizationUtility.GetTextValue(resAmountLevelLabels[1]);
	}

    /// <summary>
    /// percent is a fraction, so 0.5 halves each stock. The integer stocks lose only the truncated
    /// share, e.g. 7 metal at 0.5 loses 3 and keeps 4.
    /// </summary>
    public void RemoveStorageByPercentFraction(float percent)
    {
        this.totalMetal -= (int)(this.totalMetal * percent);
        this.totalGems -= (int)(this.totalGems * percent);
        this.totalGold -= (int)(this.totalGold * percent);
        this.totalObsidian -= (int)(this.totalObsidian * percent);
        this.wealth -= this.wealth * percent;
        this.storageFood -= this.storageFood * percent;
    }
}
