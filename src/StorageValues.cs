using UnityEngine;

[CreateAssetMenu(fileName = "StorageValues", menuName = "Values/Storage Values", order = 10)]
public class StorageValues : ScriptableObject
{
    [Header("Resources")]
    [Tooltip("Whats the limit for how much food a follower can have?")]
    public float foodMax;             // maximum amount one follower can hold

    [Tooltip("Whats the limit for how much metals a follower can have?")]
    public int metalMax;              // maximum amount one follower can hold
    [Tooltip("Whats the limit for how much gems a follower can have?")]
    public int gemsMax;               // maximum amount one follower can hold
    [Tooltip("Whats the limit for how much gold a follower can have?")]
    public int goldMax;               // maximum amount one follower can hold
    [Tooltip("Whats the limit for how much obsidian a follower can have?")]
    public int obsidianMax;           // maximum amount one follower can hold

    [Tooltip("How much Wealth does a new city start with")]
    public int wealthStart;
    [Tooltip("Whats the limit for how much Wealth a follower can have?")]
    public int wealthMax;               // maximum amount one follower can hold

    [Tooltip("What percentage of the maximum amount of resources possible is considered satisfactory?")]
    [Range(0, 1)] public float satisfiedPercentage;
    [Tooltip("What percentage of the maximum amount of resources possible is considered abundance?")]
    [Range(0, 1)] public float abundancePercentage;

    [Tooltip("Whats the limit for how much food can be stored in the city?")]
    public int maxStoredFoodInCity;    //maximum amount that can be stored in the city itself
    [Tooltip("What percentage of the maximum amount of resources possible is considered satisfactory when under trade commandment?")]
    [Range(0, 1)] public float satisfiedUnderCommandmentPercentage;

    [Header("AGRESSIVE EXPANSION EXTRA FOOD")]
    public int tier1;
    public int tier2;
    public int tier3;

    /// <summary>
    /// The default of 100 applies only when an asset is created. Existing assets keep their saved
    /// value.
    /// </summary>
    [Tooltip("Food needed to count as \"have food\" for commandment targets")]
    public int minFoodForHaveFood = 100;
}
