/*
 * Holds the tuning numbers for fish schools as an editor-made asset: spawn counts and distances,
 * food package limits and refill rate, skill thresholds and catch sizes, refill multiplier steps
 * and clamp, seasonal school counts, and block lengths. The code only declares the fields and
 * their defaults, which are edited in the Unity inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FishValues", menuName = "Values/Fish Values", order = 4)]
public class FishValues : ScriptableObject {

    [Header("Fish School Spawn")]
    [Tooltip("Defines the number of possible spawn locations for fish schools")]
    public int spawnPointCount = 30;
    [Tooltip("How far in Unity distance away from the coast edge are fish school spawn points placed?")]
    public float distanceFromCoast = 8f;
    [Tooltip("Defines the number of fish schools that are created when starting a new game")]
    public int startingSchoolCount = 20;

    [Header("Fish School Food")]
    [Tooltip("What is the highest amount of food packages that a fish school can have stored?")]
    public int maxFoodPackages = 30;
    [Tooltip("What amount of food packages does a fish school start with when spawned at the start of the game?")]
    public MinMaxInt startingFoodPackagesGameStart = new MinMaxInt(1, 30);
    [Tooltip("What amount of food packages does a fish school start with when spawned during the game?")]
    public MinMaxInt startingFoodPackagesDuringGame = new MinMaxInt(1, 5);
    [Tooltip("How many food packages are added at each age update?")]
    public float foodPackageIncreasePerAge = 1f;

    [Header("Follower Fishing")]
    [Tooltip("Below what metal amount is a follower considered to have a low fishing skill?")]
    public float lowSkillMetal = 10f;
    [Tooltip("Above what metal amount is a follower considered to have a high fishing skill?")]
    public float highSkillMetal = 50f;

    [Space(10f)]
    [Tooltip("How much fish per catch (package) does a low skilled follower get?")]
    public float lowSkillFishAmount = 10f;
    [Tooltip("How much fish per catch (package) does a medium skilled follower get?")]
    public float mediumSkillFishAmount = 15f;
    [Tooltip("How much fish per catch (package) does a high skilled follower get?")]
    public float highSkillFishAmount = 20f;

    [Space(10f)]
    [Tooltip("Between what values are the fish food replenish multiplier clamed?")]
    public MinMaxFloat foodReplenishMultiplierClamp = new MinMaxFloat(0f, 1f);
    [Tooltip("By what amount is the replenish multipler changed with each follower use? (one use = beginning of a spear fishing action)")]
    public float foodReplenishUseMultiplierAdd = -0.2f;
    [Tooltip("By what amount is the replenish multipler changed with each follower feeding action? (updates each time unit a follower spends feeding fish)")]
    public float foodReplenishFeedingMultiplierAdd = 0.05f;
    [Tooltip("By what amount is the replenish multipler restored each age update? (does not happen if replenish-blocked)")]
    public float foodReplenishRecoveringMultiplierAdd = 0.3f;
    [Tooltip("How many age updates (time unit updates) does it take until a fish school starts replenishing again after having been fished out?")]
    public int foodReplenishBlockAfterOverfishing = 30;

    [Tooltip("What is the minimum distance (in unity metrics) that a harbour needs to be from a fish school for it to be valid?")]
    public float schoolMinHarbourDistance = 1500;

    [Header("Seasonal Fishing")]
    [Tooltip("Defines the number of additional spawn locations and fish schools available for fishing during rain season")]
    public int rainSeasonExtraSchoolCount = 10;
    [Tooltip("Defines the number of fish schools that are turned off during rain season")]
    public int drySeasonSchoolRestrictionCount = 10;
    [Tooltip("Defines the number of ages between fish school restriction updates")]
    public MinMaxInt restrictionAgeCooldown = new MinMaxInt(2, 3);

    [Header("Destroy Fish")]
    [Tooltip("How many food packages are destroyed each update when a follower is destroying fish")]
    public int packagesDestroyedPerUpdate = 3;
    [Tooltip("How many age updates (time unit updates) does it take until a fish school starts replenishing again after having been subject to destruction?")]
    public int foodReplenishBlockAfterDestruction = 30;
}
