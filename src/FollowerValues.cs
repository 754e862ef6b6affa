/*
 * Holds the tuning numbers for follower behaviour as a Unity ScriptableObject asset edited in the
 * inspector, grouped by header into needs, frustrations, stamina, resources, expertise,
 * construction, children, hunting, socialising, terraforming and starting values. Other code reads
 * most values directly as public fields. The per-action table is private and is reached only
 * through the lookup methods, which scan it for the first entry whose action type matches. The
 * time-unit and stamina lookups log a warning and return 0 when no entry matches, while the
 * need-modifier lookup throws. Small helpers map ore, animal and need enum cases to their fields,
 * and the stamina efficiency helper reads the home city's esteem state on every call.
 */
using Sylatro;
using Smooth.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Algebraics;

/// <summary>
/// Every reader of the same asset shares these values, so writing to a field at runtime changes it
/// for all followers, and in the editor such writes persist in the asset.
/// </summary>
[CreateAssetMenu(fileName = "FollowerValues", menuName = "Values/Follower Values", order = 1)]
public class FollowerValues : ScriptableObject
{
    /// <summary>
    /// A Header attribute draws its label only above the field it decorates; the fields after it
    /// belong visually to that group until the next Header.
    /// </summary>
    [Header("Action priorities"),
    Tooltip("This number is added to sustinance priority if below food satisfaction when calculating own will.")]
    public float foodNotSatisfiedPrio = 1f;

    /// <summary>
    /// Both thresholds are fractions of a full need (0 to 1); the Range attribute only clamps the
    /// inspector slider, so values assigned from code are not limited.
    /// </summary>
    [Header("Needs"),
    Tooltip("At below what percentage is a need unfulfilled"), Range(0f, 1f)]
    public float lowNeedLevel = 0.15f;
    [Tooltip("At below what percentage is a need fulfilled"), Range(0f, 1f)]
    public float highNeedLevel = 0.65f;
    /// <summary>
    /// The three alignment modifiers are negative per-minute drains ordered from mild to harsh: at
    /// the defaults a negatively aligned trait drains a need four times as fast as a positive one
    /// (-0.2 versus -0.05), and per the needsMultiplier tooltip -0.2 becomes -0.02 per minute at a
    /// multiplier of 0.1.
    /// </summary>
    [Space, Tooltip("Modification per minute")]
    public float positiveTraitAlignmentNeedModifier = -0.05f;
    [Tooltip("Modification per minute")]
    public float neutralTraitAlignmentNeedModifier = -0.1f;
    [Tooltip("Modification per minute")]
    public float negativeTraitAlignmentNeedModifier = -0.2f;
    /// <summary>
    /// Positive, unlike the drains above, so a met need rises while the unmet ones fall.
    /// </summary>
    [Tooltip("Modification per minute when a need is met (Food and Offspring can be met)")]
    public float metNeedModification = 0.4f;
    [Space, Tooltip("How many children are needed in the city to satifsy the Offspring need?")]
    public int childCountToMeetOffspringNeed = 2;
    [Tooltip("Needs speed multiplier. All needs added and lost are multiplied by this number.")]
    public float needsMultiplier = 0.1f;

    /// <summary>
    /// Private but serialized, so designers can edit it while code outside this class reaches it
    /// only through FollowerStaminaEfficiency; the 0.1 floor on the slider keeps the inspector from
    /// setting it to zero.
    /// </summary>
    [Header("Needs frustrations"),
    Tooltip("How effecient is stamina recovering for followers with low esteem? This is a percentage value and changes how much stamina is fully recovered when the follower is resting and how fast it recovers. For example, the value 0.9 makes the follower only recover 90% of their max stamina when resting and with a recover speed of 90% compared to their normal recovery at 100%."), SerializeField, Range(0.1f, 1.0f)]
    float lowEsteemStaminaEfficiency = 0.6f;
    /// <summary>
    /// The frustration cooldowns and durations in this group are whole Ages, not time units.
    /// </summary>
    [Space, Tooltip("How many Ages must the Safety need be Low before killing things? (killing happens at this interval after the first)")]
    public int safetyFrustrationAgeCooldown = 40;
    [Tooltip("How much Safety need is sated when safety frustration has happened?")]
    public float safetyFrustrationSated = 1f;
    [Space, Tooltip("How many Ages must the Fellowship need be Low before hecklers are sent? (a new heckler is sent at this interval after the first)")]
    public int fellowshipFrustrationAgeCooldown = 20;
    /// <summary>
    /// Negative by default, so each insult lowers the insulted city's opinion of the sender by 40.
    /// </summary>
    [Tooltip("How much does opinion change toward the sending city when a heckler insults them? (the INSULTED city changes their opinion of the SENDING city)")]
    public float hecklerOpinionChange = -40f;
    [Space, Tooltip("How many Ages must the Abundance need be Low before going on a resource gathering spree? (resource gathering sprees happen at this interval after the first)")]
    public int abundanceFrustrationAgeCooldown = 40;
    [Tooltip("For how many Ages does the resource gathering spree go on (Abundance need frustration)?")]
    public int abundanceFrustrationTime = 60;
    [Tooltip("How fast do miners play their work animation when frustrated? (multiplier 1.5 = 150%)")]
    public float abundanceFrustrationWorkSpeed = 1.5f;
    /// <summary>
    /// At the default 0.1, roughly one in ten frustrated mining attempts yields resources.
    /// </summary>
    [Tooltip("What are the chances that frustrated miners get any resources?"), Range(0f, 1f)]
    public float abundanceMineSuccessChance = 0.1f;
    [Tooltip("How much Abundance need is sated when safety frustration has happened?")]
    public float abundanceFrustrationSated = 1f;
    [Tooltip("How much food is consumed to fulfill each point of hunger?")]
    public float foodPerHunger = 1f;
    [Tooltip("How much food does a follower without children eat per meal?")]
    public float normalPortionSize = 40f;
    /// <summary>
    /// Both warfare multipliers are fractions of the stored amount: at 0.5, a store of 200 food
    /// counts as 100 toward military power.
    /// </summary>
    [Tooltip("How much bearing does the storage amount of food have on military power in wars? (0.0 = 0%, 1.0 = 100%)")]
    public float warfareFoodMultiplier = 0.5f;
    [Tooltip("How much bearing does the storage amount of metals have on military power in wars? (0.0 = 0%, 1.0 = 100%)")]
    public float warfareMetalsMultiplier = 1f;
    /// <summary>
    /// Counts sea tiles on a path, so a fishing trip needing more than 8 sea tiles is beyond the
    /// limit.
    /// </summary>
    [Header("Sea Travel"),
    Tooltip("What is the max limit of sea tiles that follower travel to interact with fish at sea? (this is to prevent followers from spending too long a time at sea and not being able to stock up on food during that time)")]
    public int fishingSeaPathCountLimit = 8;
    [Header("Working in general"), Tooltip("The amount of time available in nearby mines that determines if the build mine action is vetoed or not.")]
    public int miningWorkTimeVetoLimit = 50;

    [Tooltip("How much food is consumed to fulfill each point of hunger per child?")]
    public float foodPerHungerPerChild = 0.5f;
    /// <summary>
    /// The fight and chase fields are initialized inline so a newly created asset already has
    /// usable ranges.
    /// </summary>
    [Tooltip("What is the strength of a follower's chase? (a random value between min and max is chosen) (the value is compared to flee strength of an attacker when attempting to chase them down)")]
    public MinMaxInt chaseStrength = new MinMaxInt(1, 2);
    [Tooltip("What is the strength of a follower's fight? (a random value between min and max is chosen)  (the value is compared to fight strength of an adversary when deciding who the winner will be)")]
    public MinMaxInt fightStrength = new MinMaxInt(1, 2);
    [Tooltip("random value that gets added to the existing strength during festival")]
    public MinMaxInt festivalBonusFightFlee = new MinMaxInt(1, 5);
    /// <summary>
    /// Only limits the work when keepTerraforming is off; with it on, per its tooltip, followers
    /// stay until the project finishes or they run out of time units.
    /// </summary>
    [Tooltip("How many updates to work. I.e. times they will 'swing an axe' or 'plow the earth' before moving on to the next task.")]
    public int terraformWorkCycles = 8;
    [Tooltip("How much energy that is added or removed from a tile that is terraformed.")]
    public float terraformEnergyAmount = 0.5f;
    /// <summary>
    /// With the default 0.75, a project covering 20 tiles counts as finished once 15 of them have
    /// the target biome.
    /// </summary>
    [Tooltip("How many tiles in percentage in the terraform project must have the target biome for the project to be considered as finished."), Range(0f, 1f)]
    public float terraformProjectFinishedPercentage = 0.75f;

    /// <summary>
    /// At the defaults, walking alone drains a full 75-point bar after 150 tiles at -0.5 per tile.
    /// </summary>
    [Header("Stamina & Actions")]
    [Tooltip("How much stamina can followers have for actions before resting?")]
    public float maxStamina = 75f;
    [Tooltip("How much time units are drained per walked tile?")]
    public float staminaModificationPerWalkedTile = -0.5f;
    [Tooltip("What is the minimum time units for working a workable (mine/berry bush/farm)?")]
    public int minWorkTime = 5;
    /// <summary>
    /// Per the tooltips both multipliers apply, so at the defaults an action that no commandment
    /// affects has its effects scaled by 1 × 0.5 = 0.5.
    /// </summary>
    [Tooltip("All action effects are multiplied by this number.")]
    public float actionsNeedsMultiplier = 1f;
    [Tooltip("If an action is NOT affected by a commandment, action effects are multiplied by this number.")]
    public float noCmdsNeedsMultiplier = 0.5f;

    /// <summary>
    /// Starts with one entry per FollowerActionType value, each built by
    /// DefaultFollowerActionTypeValues, so a new asset has a row for every action; the lookups
    /// below return the first matching row, so a duplicate added later is never read.
    /// </summary>
    [Space, SerializeField] FollowerActionTypeValues[] followerActionTypeValues = Enum<FollowerActionType>.Values.Select(DefaultFollowerActionTypeValues).ToArray();

    /// <summary>
    /// From here on the fields have no initializer, so a newly created asset starts the numeric
    /// ones at zero and they must be set in the inspector before use.
    /// </summary>
    [Tooltip("How much of an effect expertise has on follower will (value between 0f - 1f... 0.5 = 50%)")]
    public float expertiseWillEffect;

    [Header("Time"),
    Tooltip("Standard max age of follower")]
    public int standardMaxAge;
    [Tooltip("How many ages must a follower have left until they die from old age in order to migrate across the ocean?")]
    public int agesLeftToLiveOceanMigration;
    [Tooltip("What percentage of a followers life is considered childhood?")]
    public float childhoodPercentage;
    [Tooltip("What percentage of a followers adult life is for working?")]
    public float workPeriodPercentage;
    /// <summary>
    /// WarriorRegenerateTimeUnits multiplies this by GameTime's timeUnitsPerAge on each read, so 3
    /// ages at 10 time units per age gives 30.
    /// </summary>
    [Tooltip("Each follower can send one warrior into battle. How many ages does it take for a follower to regenerate their warrior after having used it?")]
    public int warriorRegenerateAges;

    /// <summary>
    /// The overfed, normal and starving percentages are fractions of full hunger; with hungerMax at
    /// 100, a starvingPercentage of 0.8 marks starving at 80.
    /// </summary>
    [Header("Food and Hunger"),
	Tooltip("How much food does a birthed follower start with?")]
    public float foodBirthStart;
	[Tooltip("What's the baseline for how much hunger the first followers starts with?")]
	public float hunger;
    [Tooltip("What's the baseline for how much hunger is required to kill a follower?")]
    public float hungerMax;
    [Tooltip("Whats the percentage of full hunger that should be considered 'overfed'?"), Range(0f,1f)]
    public float hungerOverfedPercentage;
    [Tooltip("What percentage of full hunger needed before eating?"), Range(0f,1f)]
    public float hungerNormalPercentage;
    [Tooltip("Whats the percentage of full hunger that should be considered 'starving'?"), Range(0f,1f)]
    public float starvingPercentage;
    [Tooltip("What's the baseline for how much food a cannibalized follower is worth?")]
    public float cannibalFood;
    /// <summary>
    /// Per its tooltip this multiplies the hungerPerTurn roll, so at 2 an overfed follower gains
    /// twice the usual hunger each age.
    /// </summary>
    [Tooltip("How much hungrier does a follower become each age increase?")]
    public MinMaxFloat hungerPerTurn;
    [Tooltip("How many times extra hungrier does a follower become each age when overfed? Is multiplied with Hunger Per Turn.")]
    public float hungerPerTurnOverfed;

    /// <summary>
    /// The motivation thresholds are rolled between min and max, and the reduce-ages fields control
    /// how fast built-up motivation falls back to zero.
    /// </summary>
    [Header("Cannibalism and Murder"),
    Tooltip("How many times does a follower need to TRY being a cannibal before they actually do it? (it's randomized each time motivation is reset)")]
    public MinMaxInt cannibalMotivationNeeded;
    [Tooltip("How many ages does it take for cannibal motivation to drop? (it drops over time until at zero again)")]
    public int cannibalReduceAges;
    [Tooltip("How many times does a follower need to TRY murder before they actually do it? (it's randomized each time motivation is reset)")]
    public MinMaxInt murderMotivationNeeded;
    [Tooltip("How many ages does it take for murder motivation to drop? (it drops over time until at zero again)")]
    public int murderReduceAges;

    /// <summary>
    /// OreResourceGainedPerTimeUnit reads the metal, gem, gold and obsidian gains below;
    /// foodGainPerTimeUnit is not reached through it.
    /// </summary>
    [Header("Resources"),
	Tooltip("How much metal does a birthed follower start with?")]
    public float metalBirthStart;
	[Tooltip("How much food does a follower get per time unit spent working?")]
	public float foodGainPerTimeUnit;
	[Tooltip("How much metals does a follower get per time unit spent working?")]
	public float metalGainPerTimeUnit;
	[Tooltip("How much gems does a follower get per time unit spent working?")]
	public float gemGainPerTimeUnit;
	[Tooltip("How much gold does a follower get per time unit spent working?")]
	public float goldGainPerTimeUnit;
	[Tooltip("How much obsidian does a follower get per time unit spent working?")]
	public float obsidianGainPerTimeUnit;
	[Tooltip("How long cooldown in seconds there is to allow a new tweened resource notification above the follower")]
	public float resourceNotificationCooldown;

	[Header("Foraging"),
    Tooltip("How much food is taken from a berry bush each time unit update?")]
    public int berriesGatheredPerTimeunitUpdate;

    /// <summary>
    /// Per the tooltips each expertise bonus can be applied up to five times, so a per-bonus value
    /// of 0.1 reaches at most 0.5.
    /// </summary>
    [Header("Expertise Values"),
	Tooltip("How much of max (in %) does prosperity & production have to aquire to count as 'high'")]
    public float expertiseHighResourceBounds;
	[Tooltip("How much extra Food does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float foodGainPerExpertiseBonus;
	[Tooltip("How much extra Metal does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float metalGainPerExpertiseBonus;
	[Tooltip("How much extra Gems does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float gemGainPerExpertiseBonus;
	[Tooltip("How much extra Gold does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float goldGainPerExpertiseBonus;
	[Tooltip("How much extra Obsidian does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float obsidianGainPerExpertiseBonus;
    [Tooltip("How much extra Resources does a follower get when trading per expertise bonus (in %) (value can be multiplied up to 5 times with max bonus)")]
    public float tradingPerExpertiseBonus;
	[Tooltip("How much faster the followers can build per expertise bonus(in %) (value can be multiplied up to 5 times with max bonus)")]
	public float constructionPerExpertiseBonus;
    [Tooltip("How much better does a follower get at forming alliances per expertise bonus (in %) (value can be multiplied up to 5 times with max bonus)")]
    public float diplomacyPerExpertiseBonus;
    [Tooltip("How much extra Military Power does a follower get per expertise bonus (in %) (value can be multiplied up to 5 times with max bonus)")]
    public float warfarePerExpertiseBonus;

    [Header("Construction"),
	Tooltip("How much metals does a farm cost?")]
    public float farmMetalCost;
	[Tooltip("How much metals does a mine cost?")]
	public float mineMetalCost;
	[Tooltip("How much metals does a city cost?")]
	public float cityMetalCost;
	[Tooltip("How long does it take to pillage a farm or mine in Time Units?")]
	public int pillageTime;
    /// <summary>
    /// A fraction from 0 to 1; per its tooltip it applies once per construction expertise level.
    /// </summary>
    [Range(0f,1f), Tooltip("How much cheaper does construction get per construction expertise level. Calculated as percentage.")]
	public float constructionExpResourceDiscount;

    /// <summary>
    /// Per the tooltips a rite produces fertilityBase plus fertilityPerPartner for each partner, so
    /// a base of 10 with 2 partners at 5 each yields 20, which is then compared with fertilityPop.
    /// </summary>
    [Header("Fertility")]
    [Tooltip("How much fertility is generating during fertility rite?")]
    public float fertilityBase;
    [Tooltip("How much extra fertility does each partner generate during fertility rite?")]
    public float fertilityPerPartner;
    [Tooltip("How much fertility does it require in order to create a new follower?")]
    public float fertilityPop;
	[Tooltip("How much food does a follower need in order to have a baby?")]
	public int foodRequiredBirth;

	[Header("Children")]
	[Tooltip("What's the maximum limit for how many kids a follower can have?")]
	public int childrenMax;
	[Tooltip("The age for a follower to move out of the parents hut")]
    public int ageToMoveOut;
    [Tooltip("The max age a follower living in a hut (a child) can get to (to prevent dying when moving out) in % 0.01 = 1 %, 1 = 100%")]
    public float ageChildMaxPercentage;
    [Tooltip("The distance from the center to the hut to the idle placement of the children (in tiles)")]
    public int childDistanceFromHut;
    [Tooltip("The distance between the idle placements of the children (in tiles)")]
    public int childDistanceFromEachother;
    [Tooltip("The age for a child to change model to the Child model from the baby model")]
    public int notBabyAge;
	/// <summary>
	/// Using the tooltip's formula, 6 children and 2 available huts give 4, which is above a limit
	/// of 3, so the city counts as having enough children.
	/// </summary>
	[Tooltip("This affects their own will to not make babies if the city has no room. It's calculate by (childrenInCity - availableHuts) > enoughChildrenInCity.")]
	public int enoughChildrenInCity;

	/// <summary>
	/// GetFoodForHuntingAnimal reads the five huntFood fields that follow.
	/// </summary>
	[Header("Hunting/Feeding and animals"),
	Tooltip("How much food does an Antelope give a follower when hunted and killed?")]
	public float huntFoodAntelope;
	[Tooltip("How much food does an Ostrich give a follower when hunted and killed?")]
	public float huntFoodOstrich;
	[Tooltip("How much food does a Lion give a follower when hunted and killed?")]
	public float huntFoodLion;
	[Tooltip("How much food does a Hyena give a follower when hunted and killed?")]
	public float huntFoodHyena;
	[Tooltip("How much food does a Hippo give a follower when hunted and killed?")]
	public float huntFoodHippo;
	[Tooltip("Metal cost when you are low on metals")]
	public float huntMetalCost;
	[Tooltip("Metal cost when you have medium amount of metals")]
	public float huntMetalCostSatisfied;
	[Tooltip("Metal cost when you have high amount of metals")]
	public float huntMetalCostAbundance;
    [Tooltip("Attack per metal used for hunting")]
    public float huntAttackPerMetal;
	[Tooltip("Bonus attack when destroying animals with warrior")]
	public int huntWarriorBonus;
    [Tooltip("Food cost when you have medium amount of food")]
	public float feedAnimalCostSatisfied;
    [Tooltip("Food cost when you have high amount of food")]
	public float feedAnimalCostAbundance;
    /// <summary>
    /// Compared as a squared distance, so a reach of 10 units needs a value of 100 here.
    /// </summary>
    [Tooltip("How close to a fish school does a follower's home hut have to be to be considered in range of it? (Vector3 squared distance)")]
	public float inRangeOfFish;
    [Tooltip("For how many ages are dangerous targets avoided after having been attacked by animals?")]
    public int scaredForAges;

	/// <summary>
	/// Counts pairs, so 2 means up to 4 characters socialising at once.
	/// </summary>
	[Header("Socialising Values"),
	Tooltip("How many followers can socialise at once? (each one brings a partner, so 2 = 4 characters)")]
	public int maxFollowersSocialising;
	[Tooltip("The amount of social activeness a follower has to reach in order to count as 'Social'")]
	public float socialActivnessSocialAmount;
	[Tooltip("The maximum amount of a followers social activeness value")]
	public float maxSocialActivness;
	[Tooltip("The amount a followers social activeness value is increased each time they do the socialising action")]
	public float socialActivenessSocialisingIncrease;
	[Tooltip("The amount each followers social activeness value is increased each time the city allies with another")]
	public float socialActivenessAllianceIncrease;
	[Tooltip("The amount the social activeness value is decreased per Time Unit")]
	public float socialActivenessDeacrease;

    [Header("Terraforming")]
    [Tooltip("How large radius of the terraformed area.")]
    public int terraformArea;
    [Tooltip("How much water to drain when gathering from river or lake.")]
    public float gatherWaterAmount;
    [Tooltip("Will only do Terraforming and not switch task until the project is finished or the follower runs out of timeunits. If disabled they will move on after 'workCycles' number of updates.")]
    public bool keepTerraforming;

    [Header("Starting Values")]
    [Tooltip("How much Wealth does the first city start with?")]
    public float firstCityWealthStart;
    [Tooltip("What's the minimum amount of energy followers of the first city can start with? (it is randomized between min and max)")]
    public MinMaxFloat firstFollowersEnergyStart;
    [Tooltip("What's the minimum amount of food followers of the first city can start with? (it is randomized between min and max)")]
    public MinMaxFloat firstFollowersFoodStart;
    [Tooltip("What's the minimum amount of fertility followers of the first city can start with? (it is randomized between min and max)")]
    public MinMaxFloat firstFollowersFertilityStart;
    [Tooltip("What's the minimum amount of metal followers of the first city can start with? (it is randomized between min and max)")]
    public MinMaxFloat firstFollowersMetalStart;
    [Tooltip("What's the minimum age followers of the first city can start as? (it is randomized between min and max)")]
    public MinMaxFloat firstFollowersAgeStart;
    [Tooltip("What's the minimum amount of hunger followers of the first city can start with? (it is randomized between min and max)")]
    public MinMaxFloat firstFollowersHungerStart;
    [Tooltip("What's the minimum amount of Social Activness the followers of the first city can start with? (it is randomized between min and max)")]
    public MinMaxFloat firstFollowersSocialActivenessStart;
    [Tooltip("What's the minimum amount of energy birthed followers start with? (it is randomized between min and max)")]
    public MinMaxFloat birthedFollowersEnergyStart;

    /// <summary>
    /// These strings are plain serialized text; nothing in this class reads them.
    /// </summary>
    [Header("Info pages")]
    public string pageEcology;
    public string pageSpeechBalloonDo;
    public string pageSpeechBalloonOwnWill;
    public string SpeechBalloonsAssociationProposal;
    public string SpeechBalloonsWritingAssociation;

    //Returns how many timeunits a follower needs to regenerate their warrior
    public int WarriorRegenerateTimeUnits { get { return warriorRegenerateAges * GameTime.GetInstance().timeUnitsPerAge; } }

    /// <summary>
    /// Returns how many time units an action takes, read from the per-action table. The follower is
    /// only dereferenced for Rest, where its home city's trait bonuses adjust the time.
    /// </summary>
    public int FollowerActionTimeUnits(FollowerActionType action, Follower follower)
    {
        // Rest takes its own scan because its result depends on the follower; the shared lookup
        // below ignores the follower.
        if (action == FollowerActionType.Rest)
        {
            for (int i = 0; i < followerActionTypeValues.Length; i++)
            {
                // A Rest entry of 4 time units with a RestTimeAdjust of -1 returns 3.
                if (followerActionTypeValues[i].actionType == action) return followerActionTypeValues[i].timeUnits + follower.homeCity.TraitBonuses.RestTimeAdjust;
            }
        }
        // Reached for every other action and for Rest when no Rest entry exists; Find yields an
        // optional first match, and FromMaybe logs a warning and falls back to 0 time units when
        // nothing matched.
        return followerActionTypeValues.Find(x => x.actionType == action).Select(p => p.timeUnits).FromMaybe(() =>
        {
            Debug.LogWarningFormat("Error: no defined '{0}' for '{1}'", "TimeUnits", action.ToString());
            return 0;
        });
    }

    //Returns how much stamina an action should add or subtract
    public float FollowerActionStaminaModification(FollowerActionType action)
    {
        // Same first-match lookup as the time-unit method, returning the entry's stamina change or
        // 0 with a warning when the action has no entry.
        return followerActionTypeValues.Find(x => x.actionType == action).Select(x => x.modifyStamina).FromMaybe(() =>
        {
            Debug.LogWarningFormat("Error: no defined '{0}' for '{1}'", "StaminaCost", action.ToString());
            return 0;
        });
    }

    //returns need modifiers for an action
    public IEnumerable<Smooth.Algebraics.Tuple<Need, float>> FollowerActionNeedModifiers(FollowerActionType action)
    {
        // Returns the need/modifier pairs of the first entry whose action type matches.
        foreach (var v in followerActionTypeValues)
        {
            // The Select is deferred, so the pairs are built from the entry's array only when the
            // caller enumerates the result.
            if (v.actionType == action) return v.needModifiers.Select(item => Smooth.Algebraics.Tuple.Create(item.need, item.modifier));
        }

		// Unlike the time-unit and stamina lookups, an action with no entry throws here instead of
		// logging and returning 0.
		throw new NotImplementedException();
    }

	/// <summary>
	/// Returns the factor applied to stamina recovery: 1 normally, or lowEsteemStaminaEfficiency
	/// when the home city's esteem need has reached its frustrated threshold.
	/// </summary>
	public float FollowerStaminaEfficiency(Follower follower)
    {
		// Base factor of 1; the product with the esteem factor is the result, so with the default
		// 0.6 a frustrated city yields 0.6.
		float staminaEfficiency = 1;
		var needs = follower.homeCity.Needs;
        float esteemEfficiency = needs.esteem.FrustratedThresholdReached ? lowEsteemStaminaEfficiency : 1;
		return staminaEfficiency * esteemEfficiency;
    } 
	
    /// <summary>
    /// Used only by the field initializer: each action gets 1 time unit and a stamina change of
    /// -10, with its need modifiers left unset.
    /// </summary>
    static FollowerActionTypeValues DefaultFollowerActionTypeValues(FollowerActionType actionType)
    {
        return new FollowerActionTypeValues
        {
            actionType = actionType,
            timeUnits = 1,
            modifyStamina = -10
        };
    }

	/// <summary>
	/// One row of the per-action table: the action it describes, its time units, its stamina change
	/// and its need modifiers.
	/// </summary>
	[Serializable] struct FollowerActionTypeValues
    {
        public FollowerActionType actionType;
        /// <summary>
        /// Space only adds inspector spacing; it does not affect serialization.
        /// </summary>
        [Space] public int timeUnits;
		public float modifyStamina;
		/// <summary>
		/// Read by FollowerActionNeedModifiers, which turns each element into a need/modifier pair.
		/// </summary>
		[Space] public NeedModifier[] needModifiers;

        /// <summary>
        /// Returns the action type name passed through CamelToTitle.
        /// </summary>
        public override string ToString()
        {
            return actionType.ToString().CamelToTitle();
        }

        /// <summary>
        /// Pairs a need with how strongly an action changes it.
        /// </summary>
        [Serializable] public struct NeedModifier
        {
			public Need need;
            /// <summary>
            /// Range limits the inspector slider to -1..1, where negative values lower the need and
            /// positive values raise it.
            /// </summary>
            [Range(-1, 1)] public float modifier;

			/// <summary>
			/// Formats as need then modifier, for example "Safety, 0.5".
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0}, {1}", need, modifier);
			}
		}
	}

	/// <summary>
	/// Maps an ore type to its per-time-unit gain field.
	/// </summary>
	public float OreResourceGainedPerTimeUnit(OreType oreType)
	{
		// Any ore type other than the four listed returns NaN without a warning, and NaN makes any
		// sum or product it enters NaN as well.
		return oreType == OreType.Metal ? metalGainPerTimeUnit :
			oreType == OreType.Gem ? gemGainPerTimeUnit :
			oreType == OreType.Gold ? goldGainPerTimeUnit :
			oreType == OreType.Obsidian ? obsidianGainPerTimeUnit : 
			float.NaN;
	}
	
	/// <summary>
	/// Maps a hunted animal type to the food it yields.
	/// </summary>
	public float GetFoodForHuntingAnimal(AnimalType type)
    {
        switch (type)
        {
            case AnimalType.Antelope: return huntFoodAntelope;
			case AnimalType.Ostrich: return huntFoodOstrich;
			case AnimalType.Lion: return huntFoodLion;
			case AnimalType.Hyena: return huntFoodHyena;
            case AnimalType.Hippo: return huntFoodHippo;
            // Unlisted animal types log a warning and yield 0 food, so the hunt still completes
            // without a crash.
            default:
                Debug.LogWarningFormat("Animal type not implemented: {0}", type);
                break;
        }
        return 0;
    }
    
	/// <summary>
	/// Returns how much of a need is restored after that need's frustration has played out.
	/// </summary>
	public float GetNeedsSatisfaction(Need need)
	{
		switch (need)
		{
			// Surplus maps to the abundance field, so the Abundance frustration settings apply to
			// the Surplus need.
			case Need.Surplus: return abundanceFrustrationSated;
			case Need.Safety: return safetyFrustrationSated;
            // Any other need logs an error and restores nothing.
            default:
                Debug.LogErrorFormat("No satisfaction for need {0} is assigned", need);
                return 0;
        }
	}
}
