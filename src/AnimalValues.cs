/*
 * Holds one animal type's tuning as a ScriptableObject asset created from the Values menu, with
 * the fields grouped and described by their inspector headers and tooltips. Alongside the data it
 * offers static type tests and an edible-tile check. It also provides two derived food values: the
 * hungry level and the tile energy drained per age.
 */
using ProtoBuf;
using UnityEngine;

[CreateAssetMenu(fileName = "AnimalValues", menuName = "Values/Animal Values", order = 3)]
public class AnimalValues : ScriptableObject
{
	[HeaderAttribute("General")]
	[Tooltip("The animals corresponding word")]
	public Word identityWord;

	/// <summary>
	/// This is read as a fraction: FoodHungryLevel multiplies it by foodMax, so 0.3 with foodMax
	/// 100 puts hunger at 30 food.
	/// </summary>
	[Tooltip("Under what percentage of the maximum amount of resources possible does an animal considered it a need?")]
	public float needPercentage;

	[Tooltip("Once the animal is killed, how long will it take for the object to be destroyed?")]
	public float deathDestroyDelay;

	/// <summary>
	/// AnimalAnimation looks up one Idle parameter per count, from Idle0 up to this count minus 1.
	/// </summary>
	[Tooltip("How many idle animations does the animal have?")]
	public int idleAnimationCount;

	[Tooltip("What's the maximum age of the animal?")]
	public int maxAge;

	/// <summary>
	/// When set, migration removes the avoid flag from the tiles a habitat leaves.
	/// </summary>
	[Tooltip("Followers will try to walk around a habitat if this is enabled.")]
	public bool followersAvoidHabitat;




	[HeaderAttribute("Fed by Followers")]
	[Tooltip("How high chance for accepting being fed by a follower? Lower values increase risk for Fight or Flight.")]
	[Range(0.0f, 1.0f)]
	public float chanceToBeFed;

	[Tooltip("How much more fertility increase does a mating animal get when fed by a follower if they have a satisfied amount of food? Decreases down to 0 by 1 every update.")]
	public int fedFertilityBoostSatisfied;

	[Tooltip("How much more fertility increase does a mating animal get when fed by a follower if they have an abundance of food? Decreases down to 0 by 1 every update.")]
	public int fedFertilityBoostAbundance;
	
	[Tooltip("What is the maximum amount of fertility boost an animal can have?")]
	public int fedFertilityMax;
	
	[HeaderAttribute("Start Values")]
	[Tooltip("What is the maximum age an animal can start with?")]
	public MinMaxInt ageStart;

	[Tooltip("How much food in the first animals? (randomized between min and max)")]
	public MinMaxFloat foodStart;

	[Tooltip("How much randiness in the first animals? (randomized between min and max)")]
	public MinMaxInt randinessStart;
	

	[HeaderAttribute("Food")]
	[Tooltip("How much food does a birthed animal start with?")]
	public float foodStartBirth;

	[Tooltip("How much food does an animal consume per age?")]
	public float foodPerTurn;

	[Tooltip("How much food does an animal gain from eating during a timeunit?")]
	public float foodIncreasePerTimeUnit;

    [Tooltip("How much food can an animal have?")]
	public float foodMax;

    [Tooltip("Decides if the animal is a carnivore or herbivore which decides where they get their food from (animals or vegetation).")]
    public bool isCarnivore;

    [Tooltip("If herbivore: What tile types can be used as food sources by this animal?")]
	public Tile.Type[] foodSourceTileTypes;

	[Tooltip("If carnivore: What animal types are eaten by this animal?")]
	public AnimalType[] eatTargets;

	[Tooltip("How much tile energy does each individual drain when eating? This is the total energy drained for all tiles in the habitat and not for each individual tile.")]
	public float herbivoreFoodConsumption;

	[HeaderAttribute("Mating")]
	[Tooltip("How much randiness is increased per age")]
	public int randinessIncrease;

	[Tooltip("How much randiness is decreased per time unit when animal is mating?")]
	public int randinessDecreaseDuringMating;

	[Tooltip("Whats the max level of randiness an animal can have?")]
	public int randinessMax;

	[Tooltip("Above and equal to what percentage of the maximum level of randiness is needed in an animal in order to be considered a potential partner?")]
	public float randinessMatePercentage;

	[Tooltip("How much fertility does an animal require in order to create a new animal?")]
	public int fertilityPop;

	[HeaderAttribute("Habitat")]
	[Tooltip("Whats the range of how many habitats the world can start with?")]
	public MinMaxInt habitatsStart;

	[Tooltip("Whats the range of how many animals each habitat starts with?")]
	public MinMaxInt inhabitantsPerHabitatStart;

	/// <summary>
	/// This is the radius of the filled circle tested as a new habitat area during migration.
	/// </summary>
	[Tooltip("The size of an animals habitat")]
	public int habitatRadius;

	/// <summary>
	/// Migration uses this both to accept a candidate center tile and to count preferred tiles in
	/// the surrounding circle.
	/// </summary>
	[Tooltip("What type of tile does the animal prefer to have it's habitat in?")]
	public Tile.Type[] habitatPreferredTypes;

	/// <summary>
	/// This is only enforced in the first migration search pass. The fallback pass ignores it.
	/// </summary>
	[Tooltip("The amount of preferred tiles required in order for the animal to make it a habitat")]
	public int habitatPreferredTilesRequired;

	[Tooltip("When selecting new habitat location, how many tiles away from their old border does the animal look?")]
	public int movingRange;

	[Tooltip("When trying to find new habitat, how long before an animal can try again?")]
	public int movingWaitPeriod;

	[Tooltip("Highest amount of animals that can be in one habitat")]
	public int maxAnimalsInHabitat;

	[HeaderAttribute("Artificial Intelligence")]
	[Tooltip("Actions added at each decide cycle. (It is recommended to have at least 2 to cover eating and reproducing)")]
	public int actionCountPerDecide;

	[Tooltip("What is the maximum reproduction order amount per decide? (this should be kept at 1 for now, unexpected behaviour might occur otherwise)")]
	public int orderLimitReproduction;

	[Tooltip("What is the maximum eat order amount per decide? (this should be kept at 1 for now, unexpected behaviour might occur otherwise)")]
	public int orderLimitEat;

	[Tooltip("Time units of rest per rest action (randomized between min and max each time the action is performed)")]
	public MinMaxInt restTime;

	[Tooltip("At what rate does the animal walk instead of rest when idling (when not eating or reproducing). A lower value means less walking and more resting. Example: a 0.2 ratio means that the animal will likely rest five times as much as walk when idle.")]
	[Range(0.0f, 1.0f)]
	public float idleWalkRestRatio;

	[Tooltip("Does this animal hunt Followers if they don't find a suitable animal target for food? (only if carnivore)")]
	public bool huntsFollowersAsLastResort;

	[HeaderAttribute("Combat")]
	[Tooltip("Does the animal fight instead of fleeing when attacked by an animal?")]
	public bool fightWhenAttackedByAnimal;

	[Tooltip("Does the animal fight instead of fleeing when attacked by a follower?")]
	public bool fightWhenAttackedByFollower;

	[Space(10)]
	[Tooltip("Does the animal attack animals or followers who enter their habitat?")]
	public bool aggressiveTerritorialBehavior;

	[Tooltip("How many times must a territorial aggressive animal be \"angered\" (having intruders in the habitat when deciding) before actually attacking intruders?")]
	public int territorialAngerBuildupThreshold;

	[Tooltip("How many tiles away will the animal try to escape to?")]
	public int escapeRadius;

	[HeaderAttribute("Followers scaring animals")]
	[Range(0.0f, 1.0f)]
	[Tooltip("What are the chances that this animal will flee/migrate when a follower that is trying to scare it away?")]
	public float scaredOffChance;

	[Range(0.0f, 1.0f)]
	[Tooltip("What are the chances that this animal will attack a follower that is trying to scare it away?")]
	public float scaredOffAttackChance;

	[HeaderAttribute("Age scaling")]
	[Tooltip("how many time units to go from min scale to max scale")]
	public int fullyGrownInTimeUnits;
	[Tooltip("minmax scale")]
	public MinMaxFloat scaling;

	/// <summary>
	/// Field initializers give defaults for newly created assets. Values saved in an existing asset
	/// take precedence.
	/// </summary>
	[Tooltip("How many time units are spent playing the eat animation after having hunted and successfully killing prey? (carnivores only)")]
	public int carnivoreEatTime = 4;
	
    /// <summary>
    /// Herbivore habitats count as near at or under this distance, but cities count only when
    /// strictly under it.
    /// </summary>
    [Tooltip("Used to check if a carnivore habitat is close to prey via Tile distance. Anything at or under this value is considered close.")]
    public int rangeConsideredNearPrey = 100;

	[Tooltip("How many ages until a territorial aggressive animal calms down and reduces their anger by 1?")]
	public int territorialAngerCalmedAges = 1;

	[Space(10)]
	[Tooltip("What is the strength of this animal's flee? (a random value between min and max is chosen) (the value is then compared to chase strength of an attacker when attempting to flee)")]
	public MinMaxInt fleeStrength = new MinMaxInt(1, 2);
	[Tooltip("What is the strength of this animal's chase? (a random value between min and max is chosen) (the value is compared to flee strength of an attacker when attempting to chase them down)")]
	public MinMaxInt chaseStrength = new MinMaxInt(1, 2);
	[Tooltip("What is the strength of this animal's fight? (a random value between min and max is chosen)  (the value is compared to fight strength of an adversary when deciding who the winner will be)")]
	public MinMaxInt fightStrength = new MinMaxInt(1, 2);

	[Tooltip("How many time units are spent playing the attack animation when attacking?")]
	public int fightTime = 1;

	/// <summary>
	/// Migration uses this twice. A herbivore habitat whose food is at or below it migrates, and a
	/// herbivore destination needs an average edible-tile energy at or above it.
	/// </summary>
	[HeaderAttribute("Migration Herbivore")]
	[Tooltip("If avarage available food is lower than this, the habitat tries to move.")]
	public float minFoodToMigrate = 10;

	/// <summary>
	/// Compared with a strict less-than. Hippo habitats skip this check.
	/// </summary>
	[Tooltip("If number of inhabitants is lower than this, they will check for nearby predators [RangeConsideredNearCarnivores]. If predators are nearby the will try to migrate.")]
	public int inhabitantsBeforeFleeing = 4;

	/// <summary>
	/// This also sets how near a hippo habitat must be to harass a habitat. It rejects herbivore
	/// destinations near lions, hyenas or hippos whatever the inhabitant count.
	/// </summary>
	[Tooltip("Tile range for which to check for predators. Is only used if number of inhabitans is lower than [InhabitantsBeforeFleeing].")]
	public int rangeConsideredNearCarnivores = 70;




	/// <summary>
	/// Uses the same type list as AnimalTypeExtensions.IsHerbivore, with hippo included. Migration
	/// picks herbivore or carnivore rules through this test rather than through the isCarnivore
	/// field.
	/// </summary>
	public static bool IsHerbivore(AnimalType animalType)
	{
		return animalType == AnimalType.Antelope || animalType == AnimalType.Ostrich || animalType == AnimalType.Hippo;
	}

	public static bool IsCarnivore(AnimalType animalType)
	{
		return !IsHerbivore(animalType);
	}

	public static bool IsTileEdible(Tile.Type type, AnimalValues animalValues)
	{
		// A linear scan of foodSourceTileTypes. An empty array makes no tile edible, which leaves
		// the migration energy average at 0 / 0.
		for (int i = 0; i < animalValues.foodSourceTileTypes.Length; ++i)
		{
			if (type == animalValues.foodSourceTileTypes[i])
			{
				return true;
			}
		}

		return false;
	}

	public float EnergyConsumtionPerAge
	{
		get
		{
			// Counts the turns food lasts from full down to the hungry level. Example: foodMax
			// 100, needPercentage 0.3 and foodPerTurn 7 give 70 / 7 = 10 turns, so
			// herbivoreFoodConsumption 50 yields 5 per age. A foodPerTurn of 0 makes the turns
			// infinite and the result 0, and a needPercentage of 1 makes the turns 0, giving an
			// infinite or NaN result.
			var turnsBeforeAnimalDies = (foodMax - FoodHungryLevel)/foodPerTurn;
			return herbivoreFoodConsumption / turnsBeforeAnimalDies;
		}
	}

	public float FoodHungryLevel
    {
		get
        {
			// Recomputed on each read, so changes to foodMax or needPercentage apply at once.
			return foodMax * needPercentage;
        }
    }
}
