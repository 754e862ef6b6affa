/*
 * Models one wild animal on an island as a saved game component. It keeps hunger, age, randiness,
 * fertility and anger, and turns each need into orders for its AnimalAgent; eat, mate, strut, flee
 * and fight orders are lists of actions that the agent runs. AgeUpdate ages the animal, uses up
 * food and kills it on starvation, old age or an unwalkable tile; TimeUnitUpdate grows juveniles
 * and calls Birth once fertility reaches its limit. Die notifies the habitat, the map and the
 * static extinction events. Initialize, or OnDeserialized after a load, must run before any
 * update, because both set habitat, map and the thresholds derived from aValues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Sylatro;
using Sylatro.Actions;
using UnityEngine;
using ProtoBuf;
using Smooth.Collections;
using Smooth.Dispose;
using Smooth.Pools;
using Smooth.Algebraics;
using Action = Sylatro.Action;

/// <summary>
/// AsReferenceDefault makes protobuf-net write Animal references as shared references, so an animal
/// named from several places is restored as one object; tags 100 to 104 record which subclass each
/// saved animal was.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(100, typeof(Antelope))]
[ProtoInclude(101, typeof(Lion))]
[ProtoInclude(102, typeof(Ostrich))]
[ProtoInclude(103, typeof(Hyena))]
[ProtoInclude(104, typeof(Hippo))]
public class Animal : GameTimeSystem, ITimeUnitUpdate, IAgeUpdate, IWalkable, IActionPerformer, IWordApplicable, ITarget, IClaimable {
  /// <summary>
  /// Cloned by Birth for every newborn, then set up through Initialize.
  /// </summary>
  [SerializeField]
  private GameObject babyAnimalPrefab;

  // Particles
  [SerializeField]
  private GameObject rabidEffect;
  /// <summary>
  /// The three effect objects are optional; the Set*Effect methods skip any that is not assigned.
  /// </summary>
  [SerializeField]
  private GameObject ravenousEffect;
  [SerializeField]
  private GameObject insatiableHungerEffect;

  // [ System non serialized

  [NonSerialized]
  public float foodHungryLevel;

  /// <summary>
  /// FeedAnimal reads this as the base of each new boost and caps the result at fedFertilityMax.
  /// </summary>
  [NonSerialized]
  public int fertilityBoost;

  /// <summary>
  /// Mate threshold, derived from aValues in Initialize and OnDeserialized: randinessMax 10 and
  /// randinessMatePercentage 0.75 give ceil(7.5) = 8. GetPartner only takes partners whose
  /// randiness is at least this value.
  /// </summary>
  protected int randinessNeeded;

  /// <summary>
  /// Not saved; restored by OnDeserialized. Die checks it for null, and AddMateOrder can move the
  /// animal to a different habitat.
  /// </summary>
  public Habitat habitat;

  protected Map map;

  public AnimalAnimation animation;

  public AnimalValues aValues;

  // ] System non serialized

  // [ Animal actions

  public System.Action<Animal> OnBirth;
  public System.Action<Animal> OnDeath;

  public static System.Action OnAnimalsDyingOut;

  public static System.Action OnAnimalTypeExtinct;
  public static System.Action OnAllAnimalsExtinct;

  /// <summary>
  /// Saved with the animal. Awake falls back to the component on the same GameObject only when
  /// nothing has filled it yet.
  /// </summary>
  [ProtoMember(19)]
  // Agent makes decision/pathfinding for animal.
  public AnimalAgent agent;

  // ] Animal actions

  Tile IWalkable.centerTile {
    get {
      return centerTile;
    }
    set {
      centerTile = value;
    }
  }

  /// <summary>
  /// Reads through centerTile, so it only works after Initialize or a load has set a tile.
  /// </summary>
  public Island island { get { return centerTile.island; } }

  AnimationBase IWalkable.animation {
    get {
      return animation;
    }
  }

  // [ System non serialized

  [NonSerialized]
  [ProtoMember(3)]
  public float food;

  /// <summary>
  /// NonSerialized only hides these fields from Unity and .NET serialization; the ProtoMember tag
  /// still writes them into protobuf save data.
  /// </summary>
  [NonSerialized]
  [ProtoMember(5)]
  public int randiness;

  /// <summary>
  /// TimeUnitUpdate compares this with aValues.fertilityPop; reaching it resets fertility and
  /// randiness to 0 and calls Birth.
  /// </summary>
  [NonSerialized]
  [ProtoMember(6)]
  public int fertility;

  [ProtoMember(8)]
  private Tile nextTile;

  [ProtoMember(9)]
  protected Tile goalTile;

  // ] System non serialized

  // [ System internally serialized

  [NonSerialized]
  [ProtoMember(18)]
  public bool alive;

  // ] System internally serialized

  // [ Visual

  [SerializeField]
  private ParticleSystem loveMakingParticles;

  [SerializeField]
  private ParticleSystem loveClimaxParticles;

  /// <summary>
  /// IsAngryEnough compares this with territorialAngerBuildupThreshold; AgeUpdate lowers it by one
  /// step at a time when territorial behaviour is on.
  /// </summary>
  [ProtoMember(23)]
  public int anger;

  /// <summary>
  /// Counts ages while anger is above zero. With territorialAngerCalmedAges 3, anger drops on
  /// counts 3, 6, 9 and so on.
  /// </summary>
  [ProtoMember(24)]
  public int calmingCount;

  // ] Visual

  public int GetMaxTimeUnits { get { return 0; } }

  /// <summary>
  /// Strictly below: food equal to foodHungryLevel does not count as hungry.
  /// </summary>
  public bool IsHungry { get { return food < foodHungryLevel; } }

  /// <summary>
  /// AgeUpdate caps randiness at randinessMax, so this is true once the cap has been reached.
  /// </summary>
  public bool IsRandy { get { return randiness >= aValues.randinessMax; } }
  public int TimeUnits { get { return 1; } }

  // ] State accessors

  [ProtoMember(21)]
  private string objectName {
    // These private properties let protobuf save and restore the GameObject name and the
    // transform's local position, rotation and sibling index, which are not fields of this class.
    get {
      return name;
    }
    set {
      name = value;
    }
  }

  [ProtoMember(1)]
  private Vector3 objectPosition {
    get { return transform.localPosition; }
    set {
      transform.localPosition = value;
    }
  }

  [ProtoMember(2)]
  private Quaternion objectRotation {
    get { return transform.localRotation; }
    set {
      transform.localRotation = value;
    }
  }

  /// <summary>
  /// Restores the animal's order among its siblings in the transform hierarchy.
  /// </summary>
  [ProtoMember(22)]
  private int siblingIndex {
    get { return transform.GetSiblingIndex(); }
    set { transform.SetSiblingIndex(value); }
  }
  

  /// <summary>
  /// Set only through Initialize. It chooses the growth values in UpdateAge, the word matched in
  /// IsApplicable and the habitats used in the extinction and thriving checks.
  /// </summary>
  [ProtoMember(20)]
  public AnimalType animalType { get; private set; }

  [ProtoMember(7)]
  public Tile centerTile { get; private set; }

  /// <summary>
  /// Claimed animals are skipped as mates and as prey; Initialize clears the flag.
  /// </summary>
  [ProtoMember(10)]
  public bool isClaimed { get; set; }

  // Age of animal
  [ProtoMember(16)]
  public int age { get; private set; }

  public bool isOnKillingSpree { get; set; }

  /// <summary>
  /// Growth counter used only while the animal is not adult. Animals that are not born through
  /// Birth keep 30 and isAdult true; Birth sets it to 0.
  /// </summary>
  [ProtoMember(25)]
  private int ageForScale = 30;

  /// <summary>
  /// DefaultValue(true) matches the initializer, so protobuf-net does not need to write the flag
  /// for adults; a saved false marks a juvenile that is still growing.
  /// </summary>
  [ProtoMember(26)]
  [DefaultValue(true)]
  private bool isAdult = true;

  public bool isInsatiablyHungry { get; set; }
  [ProtoMember(27)]
  public Habitat insatiableHungerTargetHabitat { get; set; }

  public bool IsAngryEnough {
    get { return anger >= aValues.territorialAngerBuildupThreshold; }
  }

  public int AgeForScale {
    set { ageForScale = value; }
  }

  public bool IsAdult {
    get { return isAdult; }
    set { isAdult = value; }
  }

  /*
   * Sylatro, plan.
   */
  protected bool mayMoveHabitat = true;

  protected int moveHabitatFails = 0, moveHabitatFailLimit = 10;

  /// <summary>
  /// Shared across all animals for naming. It is pre-incremented in Initialize and also incremented
  /// for every loaded animal, so later names continue past the loaded ones.
  /// </summary>
  private static int animalIndex = 0;

  // Awake is called when the script instance is being loaded.
  private void Awake() {
    // Stops love particles from emitting until EnableLoveMakingEffect turns them on.
    DisableLoveMakingEffect();

    // A deserialized agent may already be set, and must not be replaced then.
    if (agent == null) {
      agent = GetComponent<AnimalAgent>();
    }
  }

  private void Start() {
    Map.current.RegisterNewAnimal(transform, animalType);
  }

  /// <summary>
  /// AnimalType.Count and any other value map to Word.Unassigned.
  /// </summary>
  public static Word GetWordFromAnimalType(AnimalType type) {
    switch (type) {
      case AnimalType.Antelope:
        return Word.Antelope;
      case AnimalType.Lion:
        return Word.Lion;
      case AnimalType.Ostrich:
        return Word.Ostrich;
      case AnimalType.Hyena:
        return Word.Hyena;
      case AnimalType.Hippo:
        return Word.Hippo;
      default:
        return Word.Unassigned;
    }
  }

  /// <summary>
  /// Words that are not animals give AnimalType.Count. No real animal has that type, so
  /// IsApplicable returns false for them.
  /// </summary>
  public static AnimalType GetAnimalTypeFromWord(Word word) {
    switch (word) {
      case Word.Antelope:
        return AnimalType.Antelope;
      case Word.Lion:
        return AnimalType.Lion;
      case Word.Ostrich:
        return AnimalType.Ostrich;
      case Word.Hyena:
        return AnimalType.Hyena;
      case Word.Hippo:
        return AnimalType.Hippo;
      default:
        return AnimalType.Count;
    }
  }

  /// <summary>
  /// Only Antelope and Ostrich count as friendly; the other three animal kinds do not.
  /// </summary>
  public static bool IsFriendly(Word word) {
    return word == Word.Antelope || word == Word.Ostrich;
  }

  public static bool IsFriendly(AnimalType type) {
    return type == AnimalType.Antelope || type == AnimalType.Ostrich;
  }

  public static bool IsAnimal(Word word) {
    return word == Word.Antelope || word == Word.Ostrich
        || word == Word.Lion || word == Word.Hyena || word == Word.Hippo;
  }

  public static bool IsAnimal(AnimalType type) {
    return type == AnimalType.Antelope || type == AnimalType.Ostrich
        || type == AnimalType.Lion || type == AnimalType.Hyena || type == AnimalType.Hippo;
  }

  /// <summary>
  /// Sets up a freshly spawned animal. It checks aValues, places the animal on the tile's world
  /// point, resets food, age, randiness and fertility, derives thresholds, names the GameObject,
  /// and then initializes animation and agent. It uses aValues from the prefab, so that must
  /// already be assigned.
  /// </summary>
  public void Initialize(Tile setCurrentTile, Habitat setHabitat, Map setMap,
      AnimalType animalType) {

    ValidateAnimalValues();

    centerTile = setCurrentTile;
    transform.position = centerTile.point;

    habitat = setHabitat;
    map = setMap;

    // Newborn food level. Randomize can later replace it for animals placed at the start of a
    // game.
    food = aValues.foodStartBirth;
    foodHungryLevel = aValues.FoodHungryLevel;
    age = 0;
    randiness = 0;
    fertility = 0;
    alive = true;

    randinessNeeded = Mathf.CeilToInt(aValues.randinessMax * aValues.randinessMatePercentage);

    this.animalType = animalType;
    // Pre-increment: the first name is "Animal 1: Lion"-style, never 0.
    gameObject.name = "Animal " + ++animalIndex + ": " + animalType.ToString();

    isClaimed = false;

    animation.Init(transform);

    agent.Init();
  }

  // Agent calls this once every day to update the age of an animal for scaling
  public void UpdateAge() {
    // Adults return at once, so the scale is only recomputed while growing. Otherwise the method
    // advances ageForScale, picks this type's growth time and scale range from Values, and
    // interpolates the scale.
    if (isAdult) {
      return;
    }

    ageForScale++;

    float growUpDays = 0;
    MinMaxFloat newScale = new MinMaxFloat(0f, 0f);
    switch (animalType) {
      case AnimalType.Antelope:
        growUpDays = Values.antelopeValues.fullyGrownInTimeUnits;
        newScale.min = Values.antelopeValues.scaling.min;
        newScale.max = Values.antelopeValues.scaling.max;
        break;
      case AnimalType.Lion:
        growUpDays = Values.lionValues.fullyGrownInTimeUnits;
        newScale.min = Values.lionValues.scaling.min;
        newScale.max = Values.lionValues.scaling.max;
        break;
      case AnimalType.Ostrich:
        growUpDays = Values.ostrichValues.fullyGrownInTimeUnits;
        newScale.min = Values.ostrichValues.scaling.min;
        newScale.max = Values.ostrichValues.scaling.max;
        break;
      case AnimalType.Hyena:
        growUpDays = Values.hyenaValues.fullyGrownInTimeUnits;
        newScale.min = Values.hyenaValues.scaling.min;
        newScale.max = Values.hyenaValues.scaling.max;
        break;
      case AnimalType.Hippo:
        growUpDays = Values.hippoValues.fullyGrownInTimeUnits;
        newScale.min = Values.hippoValues.scaling.min;
        newScale.max = Values.hippoValues.scaling.max;
        break;
    }

    float progress = 0;
    if (ageForScale > 0) {
      // Example: fullyGrownInTimeUnits 20, scaling 0.4 to 1.0, ageForScale 5 give progress 0.25
      // and scale 0.4 + 0.6 × 0.25 = 0.55. Mathf.Lerp clamps progress to 0 to 1.
      progress = (float)ageForScale / growUpDays;
    }

    float newAgeScale = Mathf.Lerp(newScale.min, newScale.max, progress);
    transform.localScale = new Vector3(1f, 1f, 1f) * newAgeScale;

    // Exact equality: the flag flips on the step where ageForScale reaches growUpDays exactly.
    if (ageForScale == growUpDays) {
      isAdult = true;
    }
  }

  /// <summary>
  /// Only logs warnings, with this animal as context; it corrects nothing.
  /// </summary>
  private void ValidateAnimalValues() {
    if (aValues.restTime.average <= 0) {
      Debug.LogWarning("average rest time at 0 or lower time units. is this correct?", this);
    }

    if (aValues.orderLimitEat <= 0) {
      Debug.LogWarning("eat order count is set to 0 or lower. is this correct?", this);
    }

    if (aValues.orderLimitReproduction <= 0) {
      Debug.LogWarning("reproduction order count is set to 0 or lower. is this correct?", this);
    }
  }

  /// <summary>
  /// Rebinds the references that are not saved and recomputes derived values after a protobuf load.
  /// localScale is not saved, so UpdateAge reapplies a juvenile's scale; it also advances that
  /// juvenile's ageForScale by one.
  /// </summary>
  public void OnDeserialized(Habitat setHabitat, Map setMap) {
    habitat = setHabitat;
    map = setMap;
    
    UpdateAge();

    // Rounded up here, so a hungry level of 4.2 becomes 5.
    foodHungryLevel = Mathf.CeilToInt(aValues.FoodHungryLevel);

    randinessNeeded = Mathf.CeilToInt(aValues.randinessMax * aValues.randinessMatePercentage);

    animalIndex++;

    animation.Init(transform);

    agent.OnDeserialized();
  }

  /// <summary>
  /// Replaces the Initialize values with random draws from the start ranges, for animals that are
  /// not born through Birth.
  /// </summary>
  public void Randomize() {
    food = aValues.foodStart.RandomValue();
    randiness = aValues.randinessStart.RandomValue();
    age = aValues.ageStart.RandomValue();
  }

  /// <summary>
  /// Tries the habitat's tiles in shuffled order and returns the first walkable one, other than the
  /// current tile, that has a path from here. When none fits it logs an error and returns null,
  /// which AddStrutActionToOrder checks.
  /// </summary>
  public Tile GetStrutTile() {
    foreach (Tile tile in habitat.Tiles.ShuffleEnumerable()) {
      if (!tile.IsWalkable() || tile == centerTile) {
        continue;
      }

      if (island.IsPathPossible(centerTile, tile, true)) {
        return tile;
      }
    }

    Debug.LogErrorFormat(this, "{0}: could not find a valid strut tile", GetType());

    return null;
  }

  /// <summary>
  /// Takes a pooled inhabitant list, returned when the using block ends, and gives back the first
  /// animal in list order that passes every test. It is not the nearest one; null means no mate.
  /// </summary>
  public Animal GetPartner() {
    using (var animals = ListPool<Animal>.Instance.BorrowDisposable()) {
      
      habitat.FillListWithInhabitants(animals.value);
      
      foreach (Animal animal in animals.value) {
        if (animal == this) {
          continue;
        }

        // The partner must be alive, unclaimed, randy enough for this animal's threshold, below
        // fertilityPop, not hungry, adult and reachable.
        if (animal.alive && !animal.isClaimed && animal.randiness >= randinessNeeded
            && animal.fertility < aValues.fertilityPop && animal.food >= animal.foodHungryLevel
            && animal.isAdult
            && island.IsPathPossible(centerTile, animal.centerTile, false)) {
          return animal;
        }
      }
    }

    return null; // no mate found
  }

  /*
   * Animal change state.
   */

  public void SpendTimeUnits(float timeUnits) {
  }

  /// <summary>
  /// Finds a reachable tile with enough food in the habitat: jungle or savannah energy, or farm
  /// crops, of at least herbivoreFoodConsumption. It returns null when there is none.
  /// </summary>
  public Tile GetFoodTile() {
    // First preference will be close, grass tiles.
    int closestSqrDistance = int.MaxValue;

    using (var tilesPref1 = ListPool<Tile>.Instance.BorrowDisposable()) {
      foreach (var tile in habitat.Tiles) {
        // && binds tighter than ||, so this reads as three alternatives: dry jungle with energy,
        // savannah with energy, or farm with crops.
        if (tile.type == Tile.Type.DryJungle &&
            tile.Energy >= aValues.herbivoreFoodConsumption ||
            tile.type == Tile.Type.Savannah &&
            tile.Energy >= aValues.herbivoreFoodConsumption ||
            tile.type == Tile.Type.Farm &&
            map.GetFarm(tile).crops >= aValues.herbivoreFoodConsumption) {
          int sqDistance = Map.GetSqrDistance(centerTile, tile);
          // A tile nearer than every earlier tile goes to the front, others are appended.
          // Distances 9, 16, 4, 12 give [4, 9, 16, 12], so index 0 is the nearest but the rest is
          // only partly ordered.
          if (sqDistance < closestSqrDistance) {
            tilesPref1.value.Insert(0, tile);
            closestSqrDistance = sqDistance;
          } else {
            tilesPref1.value.Add(tile);
          }
        }
      }

      int tilesListCount = tilesPref1.value.Count;
      if (tilesListCount > 0) {
        for (int i = 0; i < tilesListCount; i++) {
          Tile tile = tilesPref1.value[i];

          // The first reachable tile wins, so unreachable near tiles fall through to later ones.
          if (island.IsPathPossible(centerTile, tile, false)) {
            return tile;
          }
        }
      }
    }

    return null;
  }

  public virtual void EnableLoveMakingEffect(bool enable = true) {
    // Unassigned particles make this a no-op; Unity's object bool check also catches destroyed
    // ones.
    if (!loveMakingParticles) {
      return;
    }

    if (enable) {
      loveMakingParticles.Play();
    }
    // The emission module is a struct, but its setters write through to the particle system, so
    // changing the local copy takes effect.
    var em = loveMakingParticles.emission;
    em.enabled = enable;
  }

  public virtual void DisableLoveMakingEffect() {
    EnableLoveMakingEffect(false);
  }

  // Used to see if an animal has some quality (notably, tiletype asked by follower evolutional sentence)
  public bool IsApplicable(Word word) {
    // Terrain words are checked against the tile the animal stands on, and every other word
    // against the animal's own type.
    switch (word) {
      case Word.Savannah:
        return centerTile.type == Tile.Type.Savannah;
      case Word.Desert:
        return centerTile.type == Tile.Type.Desert;
      case Word.Jungle:
        return centerTile.type.IsJungle();
      default:
        return animalType == GetAnimalTypeFromWord(word);
    }
  }

  public void SetInsatiableHungerEffect(bool value) {
    if (insatiableHungerEffect != null) {
      insatiableHungerEffect.SetActive(value);
    }
  }

  public void SetRabidEffect(bool value) {
    if (rabidEffect != null) {
      rabidEffect.SetActive(value);
    }
  }

  public void SetRavenousEffect(bool value) {
    if (ravenousEffect != null) {
      ravenousEffect.SetActive(value);
    }
  }

  // Animal experiences aging
  public virtual void AgeUpdate() {
    // Runs once per age tick. It spends food, ages by one, raises randiness up to its cap, and
    // then checks the death conditions. Dead animals are ignored.
    if (!alive) {
      return;
    }

    food -= aValues.foodPerTurn;

    ++age;

    // Capped: randinessMax 10, increase 3 and randiness 9 give 10, not 12.
    randiness = Mathf.Min(
        randiness + aValues.randinessIncrease, aValues.randinessMax);

    bool dieFromFoodLoss = food <= 0;
    bool dieFromAge = age > aValues.maxAge;
    bool dieFromInvalidPos = !centerTile.IsWalkable();

    // With several causes at once the first in the chain is reported: an animal both starved and
    // too old dies of "starvation".
    if (dieFromFoodLoss || dieFromAge || dieFromInvalidPos) {
      // if died, use the current tile.
      Die(
          dieFromFoodLoss ? "starvation" :
          dieFromAge ? "old_age" :
          dieFromInvalidPos ? "invalid_tile" : "not_defined");
    }

    if (aValues.aggressiveTerritorialBehavior) {
      if (anger > 0) {
        // The counter only runs while anger is above zero, so anger falls by one every
        // territorialAngerCalmedAges ages until it reaches zero.
        if (++calmingCount % aValues.territorialAngerCalmedAges == 0) {
          anger--;
        }
      }
    }
  }

  /// <summary>
  /// Per time-unit tick: dead animals skip it; others update their growth scale and give birth once
  /// fertility reaches fertilityPop.
  /// </summary>
  public void TimeUnitUpdate() {
    // If not alive, do not "think".
    if (!alive) {
      return;
    }

    UpdateAge();

    // In the case this animal is in a state of fertility, make sure to give birth and then
    // its fertility is reset.
    if (fertility >= aValues.fertilityPop) {
      // Reset fertility.
      fertility = 0;
      // Both values are reset before Birth, so they are reset even when Birth returns null because
      // the habitat is full.
      randiness = 0;

      // Birth.
      Birth();
    }
  }

  // Animal gives birth to a new animal.
  public Animal Birth(bool overideCap = false, GameObject feedback = null) {
    // We need to make sure we do not go over or at the cap.
    // This includes babies that are waiting to come into the world.

    if (!overideCap && habitat.InhabitantCount >= aValues.maxAnimalsInHabitat) {
      return null;
    }

    // Spawns at most one baby on the first walkable tile of the radius-1 circle around the parent.
    // The habitat cap counts current inhabitants, and overideCap skips that check. Returns null
    // when the cap blocks the birth or no tile is walkable.
    Animal newAnimal = null;
    using (var tileListWrap = ListPool<Tile>.Instance.BorrowDisposable()) {
      var tilesList = tileListWrap.value;
      
      island.GetCircle(tilesList, centerTile.x, centerTile.y, radius: 1);
      
      int tilesListCount = tilesList.Count;
      // Only logged: the loop below then finds nothing and the method returns null.
      if (tilesListCount == 0) {
        Debug.LogError("tilesListCount is 0 at Birth");
      }

      for (int i = 0; i < tilesListCount; i++) {
        Tile tile = tilesList[i];

        if (tile.IsWalkable()) {
          newAnimal = PrefabHelper.Spawn<Animal>(babyAnimalPrefab, null);
          newAnimal.Initialize(tile, habitat, map, animalType);

          // Set after Initialize so the prefab's adult defaults are overwritten. UpdateAge then
          // raises ageForScale to 1 and applies the near-minimum scale.
          newAnimal.isAdult = false;
          newAnimal.ageForScale = 0;
          newAnimal.UpdateAge();

          // The birth is counted and the baby joined to the habitat before OnBirth listeners see
          // it.
          habitat.RegisterBirth();
          habitat.AddAnimal(newAnimal);

          if (OnBirth != null) {
            OnBirth.Invoke(newAnimal);
          }

          if (loveClimaxParticles) {
            loveClimaxParticles.Play();
          }

          // The optional feedback object is parented to the newborn, so it follows the baby.
          if (feedback != null) {
            Instantiate(feedback, newAnimal.transform.position,
                        feedback.transform.rotation, newAnimal.transform);
          }
          animation.Success();
          break;
        }
      }
    }

    // Runs after every birth attempt that passed the cap, even when no baby was placed.
    CheckThriving();
    return newAnimal;
  }

  /// <summary>
  /// Reads the map's thriving flag for this type before and after asking the map to re-evaluate,
  /// and posts a positive bulletin only on a change from not thriving to thriving.
  /// </summary>
  private void CheckThriving() {
    bool wasThriving = map.GetThrivingByAnimalType(animalType);
    
    map.CheckAnimalsThriving(animalType);
    
    bool isThriving = map.GetThrivingByAnimalType(animalType);

    // New Thriving? Send out a bulletin message!
    if (!wasThriving && isThriving) {
      // Localization keys are built from the upper-cased enum name, so Lion gives
      // "ANIMALTYPE_PLURAL_LION".
      BulletinBoard.instance.AddMessage(new BulletinMessage(
        BulletinMessage.MessageCategory.Nature,
        KeyString.FromParams(
          KeyString.Key("ANIMALTYPE_PLURAL_" + animalType.ToString().ToUpper()),
          KeyString.Key("BULLETIN_MSG_ANIMALSTHRIVING_TITLE")),
        KeyString.FromParams(
          KeyString.Key("BULLETIN_MSG_ANIMALSTHRIVING_TEXT1"),
          KeyString.Key("ANIMALTYPE_PLURAL_" + animalType.ToString().ToUpper()),
          KeyString.Key("BULLETIN_MSG_ANIMALSTHRIVING_TEXT2")),
        CommandmentManager.instance.GetWordSprite(GetWordFromAnimalType(animalType)),
        BulletinBoard.instance.wordSpriteSize,
        habitat.SnapTo,
        GlobalSFXStore.StoreUI.notificationPositive,
        BulletinMessage.MsgType.NotImportant));
    }
  }

  /*
   * Die.
   */

  public void Kill(string deathID) {
    // Kills without a killer, so no DeathEvent is raised.
    Die(deathID);
  }

  public void Kill(Follower killer, string deathID) {
    Kill(Either<Follower, Animal>.Left(killer), deathID);
  }

  public void Kill(Animal killer, string deathID) {
    Kill(Either<Follower, Animal>.Right(killer), deathID);
  }

  public void Kill(Either<Follower, Animal> killer, string deathID) {
    // The event is raised before Die's alive check, so it is sent even for an animal that is
    // already dead.
    EventManager.Invoke(GameEvents.DeathEvent.Animal(this, killer));
    Die(deathID);
  }

  // Kill the animal.
  private void Die(string deathID) {
    // Makes repeated kills a no-op. The later steps run once per animal.
    if (!alive) {
      return;
    }

    // Potential chance to spawn remnants
    RemnantManager.Instance.SpawnAnimalRemnant(this);

    animation.Die();
    
    agent.CancelAllOrders();

    // Replaces every queued order with a single endless wait, so the dead body stops acting until
    // the delayed Destroy removes it.
    Order order = Order.Create().SetAndClear(Task.Unassigned, null);
    order.AddAction(Action.Create<WaitForever>().Set(false));
    agent.AddOrder(order);

    // Prevent a crash from occuring on the Island where the player is first placed down
    if (habitat != null) {
      // Removal comes before the tutorial and extinction checks below, so their habitat counts no
      // longer include this animal.
      habitat.RegisterDeath();
      habitat.RemoveAnimal(this);
    } else {
      Debug.LogError("Habitat is null", gameObject);
    }

    // Destroy animal after death timer.
    Destroy(gameObject, aValues.deathDestroyDelay);
    
    // Make sure it does not get killed two times by other animals that now may target this one.
    alive = false;

    // Destroy is deferred by Unity, so the remaining steps still run on a live object in this
    // frame.
    CheckTutorialFeedNudge();
    CheckForExtinction();

    // We are dead, there is no need for this script.
    Destroy(GetComponent<SpecificObject>());

    if (OnDeath != null) {
      OnDeath.Invoke(this);
    }

    AnalyticHelper.AnimalDeath(this, deathID);

    // Per-type extinction is decided by the map's alive count for this type.
    if (map.GetNumAnimalsAliveByType(animalType) == 0) {
      OnAnimalTypeExtinct.SafeInvoke();
    }

    // Determine if game is lost
    int totalNumAnimalsAlive = 0;
    // Adds up every real type on every island; AnimalType.Count is only a sentinel and is skipped.
    foreach (AnimalType type in Enum<AnimalType>.Values) {
      if (type == AnimalType.Count) {
        continue;
      }
      foreach (var island in map.world.islands) {
        totalNumAnimalsAlive += map.GetNumAnimalsAliveByType(type, island);
      }
    }

    if (totalNumAnimalsAlive == 0) {
      OnAllAnimalsExtinct.SafeInvoke();
    }
  }

  /// <summary>
  /// Applies only to antelope and ostrich habitats on the world's first island: the tutorial flag
  /// is set at four inhabitants or fewer and cleared above that.
  /// </summary>
  private void CheckTutorialFeedNudge() {
    if (habitat == null) {
      return;
    }

    switch (animalType) {
      case AnimalType.Antelope:
      case AnimalType.Ostrich:
        var firstIsland = World.GetInstance().islands[0];
        if (firstIsland == habitat.island) {
          if (habitat.InhabitantCount <= 4) {
            TutorialFlags.Set(TutorialFlags.Flag.FriendlyAnimalLowPop);
          } else {
            TutorialFlags.Clear(TutorialFlags.Flag.FriendlyAnimalLowPop);
          }
        }
        break;
    }
  }

  /// <summary>
  /// Adds up the inhabitants of all habitats of this type. Only an exact total of 5 posts the
  /// warning, so it fires when a death brings the count down to five. The local habitat is the last
  /// non-empty one, used as the bulletin's snap target.
  /// </summary>
  private void CheckForExtinction() {
    int animalsLeft = 0;
    Habitat habitat = null;
    foreach (Habitat h in Map.current.GetHabitatsByAnimalType(animalType)) {
      if (h.InhabitantCount > 0) {
        habitat = h;
        animalsLeft += h.InhabitantCount;
      }
    }

    if (animalsLeft == 5) {
      BulletinBoard.instance.AddMessage(new BulletinMessage(
        BulletinMessage.MessageCategory.Nature,
        KeyString.FromParams(
          KeyString.Key("ANIMALTYPE_PLURAL_" + animalType.ToString().ToUpper()),
          KeyString.Key("BULLETIN_MSG_ANIMALSDYINGOUT_TITLE")),
        KeyString.FromParams(
          KeyString.Key("BULLETIN_MSG_ANIMALSDYINGOUT_TEXT1"),
          KeyString.Key("ANIMALTYPE_PLURAL_" + animalType.ToString().ToUpper()),
          KeyString.Key("BULLETIN_MSG_ANIMALSDYINGOUT_TEXT2")),
        CommandmentManager.instance.GetWordSprite(GetWordFromAnimalType(animalType)),
        BulletinBoard.instance.wordSpriteSize,
        habitat.SnapTo,
        GlobalSFXStore.StoreUI.notificationNegative,
        BulletinMessage.MsgType.ImportantAnimalsDyingOut));

      OnAnimalsDyingOut.SafeInvoke();
    }
  }

  /// <summary>
  /// Gathers tiles within escapeRadius and orders them so that the farthest from the attacker comes
  /// first, then replaces the agent's orders with a walk to that tile followed by a decide step. An
  /// empty circle adds nothing and leaves the current orders in place.
  /// </summary>
  public void FleeFromAttacker<A>(A attacker) where A : IWalkable {
    using (var tileListWrap = ListPool<Tile>.Instance.BorrowDisposable())
    using (var tilesListWrap = ListPool<Tile>.Instance.BorrowDisposable()) {
      var tilesList = tilesListWrap.value;
      var fleePreference = tileListWrap.value;

      island.GetCircle(tilesList, centerTile.x, centerTile.y, aValues.escapeRadius);
      
      int closestSqrDistance = 0;
      int tilesListCount = tilesList.Count;
      for (int i = 0; i < tilesListCount; i++) {
        Tile tile = tilesList[i];

        int sqDistance = Map.GetSqrDistance(attacker.centerTile, tile);
        // Mirror of the food-tile ordering: a tile farther than every earlier one goes to the
        // front. Distances 4, 1, 9 give [9, 4, 1].
        if (sqDistance > closestSqrDistance) {
          fleePreference.Insert(0, tile);
          closestSqrDistance = sqDistance;
        } else {
          fleePreference.Add(tile);
        }
      }

      // Only the order for the first entry in fleePreference is added; the loop stops after it.
      for (int i = 0; i < tilesListCount; i++) {
        Tile tile = fleePreference[i];

        agent.CancelAllOrders();

        Order order = Order.Create().
            SetAndClear(Task.Unassigned);

        order.AddAction(
            Action.Create<WalkToTarget>().
              Set(0, target: tile, run: false));

        AddDecideActionToOrder(order);

        agent.AddOrder(order);
        break;
      }
    }
  }

  /// <summary>
  /// Random flee roll against the follower's chase damage. A home city with a TheImmortal festival
  /// at tier 2 adds a random bonus, and ties go to the follower.
  /// </summary>
  public bool GetFleeSuccessVsFollower(Follower follower) {
    int animalFleeDamage = aValues.fleeStrength.RandomValue();
    int followerChaseDamage = follower.GetChaseDamage();
    if (follower.homeCity.CheckFestival(MonumentType.TheImmortal, 2.ToMonumentTier())) {
      followerChaseDamage += Values.follower.festivalBonusFightFlee.RandomValue();
    }
    return animalFleeDamage > followerChaseDamage;
  }

  /// <summary>
  /// Same contest with fight values; a draw counts as a loss for the animal.
  /// </summary>
  public bool GetFightSuccessVsFollower(Follower follower) {
    int animalFightDamage = aValues.fightStrength.RandomValue();
    int followerFightDamage = follower.GetFightDamage();
    if (follower.homeCity.CheckFestival(MonumentType.TheImmortal, 2.ToMonumentTier())) {
      followerFightDamage += Values.follower.festivalBonusFightFlee.RandomValue();
    }
    return animalFightDamage > followerFightDamage;
  }

  /// <summary>
  /// Random.value lies in 0 to 1 inclusive: scaredOffChance 0.3 plus a 0.1 tech bonus scares the
  /// animal about 40% of the time.
  /// </summary>
  public bool GetScaredByFollower() {
    return UnityEngine.Random.value <= aValues.scaredOffChance + TechTree.Bonuses.AnimalHandling(aValues.scaredOffChance);
  }

  /// <summary>
  /// Both sides roll, and a tie is a failed escape.
  /// </summary>
  public bool GetFleeSuccessVsAnimal(Animal animal) {
    int animalFleeDamage = aValues.fleeStrength.RandomValue();
    int otherAnimalChaseDamage = animal.aValues.chaseStrength.RandomValue();
    return animalFleeDamage > otherAnimalChaseDamage;
  }

  public bool GetFightSuccessVsAnimal(Animal animal) {
    int animalFightDamage = aValues.fightStrength.RandomValue();
    int otherAnimalFightDamage = animal.aValues.fightStrength.RandomValue();
    return animalFightDamage > otherAnimalFightDamage;
  }

  // Play fight animation and optionally interrupt the target follower, slow animation will leave a pause in between moves
  public void PlayFightSequenceVsFollower(Follower follower, bool quick, bool alsoKill) {
    // Order: one attack animation; in slow mode a 2-unit wait and a second attack; the kill if
    // requested; then a decide step.
    agent.CancelAllOrders();

    Order order = Order.Create().SetAndClear(Task.Unassigned);
    order.AddAction(Action.Create<AnimalAnimate>().Set(AnimalAnimate.Animation.Attack, false, 1, follower));
    
    if (!quick) {
      order.AddAction(Action.Create<Wait>().Set(false, 2, false, follower));
      order.AddAction(Action.Create<AnimalAnimate>().Set(AnimalAnimate.Animation.Attack, false, 1, follower));
    }

    if (alsoKill) {
      order.AddAction(Action.Create<AnimalKillFollower>().Set(false, aValues.fightTime, follower));
    }

    AddDecideActionToOrder(order);

    agent.AddOrder(order);
  }

  /// <summary>
  /// Replaces the current orders with a single AnimalKillAnimal action that lasts fightTime,
  /// followed by a decide step.
  /// </summary>
  public void PlayFightSequenceVsAnimal(Animal animal, bool quick, bool alsoKill) {
    agent.CancelAllOrders();

    Order order = Order.Create().
      SetAndClear(Task.Unassigned);
    order.AddAction(Action.Create<AnimalKillAnimal>().Set(false, aValues.fightTime, animal));
    AddDecideActionToOrder(order);
    agent.AddOrder(order);
  }

  /// <summary>
  /// Rolls against chanceToBeFed plus the tech bonus. On failure the animal fights or flees, by its
  /// values, and false is returned. On success the food is shared among every inhabitant of the
  /// habitat.
  /// </summary>
  public bool FeedAnimal(Follower follower, float food) {
    float randomChance = UnityEngine.Random.Range(0.0f, 1.0f);

    // It hates the follower and the friendliness it has for humans do not overpower the hate
    if (randomChance > aValues.chanceToBeFed + TechTree.Bonuses.AnimalHandling(aValues.chanceToBeFed)) {
      if (aValues.fightWhenAttackedByFollower) {
        PlayFightSequenceVsFollower(follower, true, true);
      } else {
        FleeFromAttacker(follower);
      }

      return false;
    }

    List<Animal> animals = ListPool<Animal>.Instance.Borrow();
    habitat.FillListWithInhabitants(animals);

    // There is a chance it does not like you either way, but it will accept the food
    float divideFood = food / animals.Count;

    foreach (Animal animal in animals) {
      int bonusFertility = animal.fertilityBoost;
      // Exact float match against the two feed costs decides the tier bonus; any other amount adds
      // only the tech bonus.
      if (food == Values.follower.feedAnimalCostAbundance) {
        bonusFertility += aValues.fedFertilityBoostAbundance;
      } else if (food == Values.follower.feedAnimalCostSatisfied) {
        bonusFertility += aValues.fedFertilityBoostSatisfied;
      }

      animal.food += divideFood;
      // The tech bonus is truncated to int, and the cap comes from this animal's values for every
      // inhabitant.
      animal.fertilityBoost = Mathf.Min((bonusFertility + (int)TechTree.Bonuses.AnimalHandling(bonusFertility)), aValues.fedFertilityMax);
    }

    // Borrowed without using, so the list must be released by hand.
    ListPool<Animal>.Instance.Release(animals);

    return true;
  }

  // Follower interrupts animal to mate
  public void InterruptToMate(Animal partner, int timeUnits) {
    // Replaces the current orders with a shown Mate action of the given length, then a decide
    // step.
    agent.CancelAllOrders();

    Order order = Order.Create().SetAndClear(Task.Unassigned);
    order.AddAction(Action.Create<Mate>().Set(false, timeUnits, partner, forShow: true));

    AddDecideActionToOrder(order);

    agent.AddOrder(order);
  }

  /// <summary>
  /// When no strut tile exists, the order is left unchanged and finalTile is fromTile.
  /// </summary>
  public bool AddStrutActionToOrder(Order order, Tile fromTile, out Tile finalTile) {
    Tile strutTile = GetStrutTile();
    if (strutTile == null) {
      finalTile = fromTile;
      return false;
    }

    order.AddAction(Action.Create<WalkToTarget>().
        Set(0, target: strutTile, run: false));
    finalTile = strutTile;
    return true;
  }

  /// <summary>
  /// Carnivores hunt and all others graze, chosen by aValues.isCarnivore.
  /// </summary>
  public virtual bool AddEatOrder(Tile fromTile, out Tile finalTile) {
    if (aValues.isCarnivore) {
      return AddCarnivoreEatOrder(fromTile, out finalTile);
    } else {
      return AddHerbivoreEatOrder(fromTile, out finalTile);
    }
  }

  /// <summary>
  /// Prey habitats count only if they hold an eatTargets type, lie on this island, are not empty
  /// and are within rangeConsideredNearPrey of the home habitat. The first unclaimed, reachable
  /// animal found in shuffled order is hunted. Followers are tried only when no prey habitat
  /// qualifies at all.
  /// </summary>
  protected virtual bool AddCarnivoreEatOrder(Tile fromTile, out Tile finalTile) {
    // First, check for food in habitats close enough to home habitat. If there are any, pick a random one and
    // attack any non-claimed animal in there, provided that it is on same island
    List<Habitat> candidateHabitats = ListPool<Habitat>.Instance.Borrow();
    foreach (var foodAnimalType in aValues.eatTargets) {
      foreach (var foodHabitat in Map.current.GetHabitatsByAnimalType(foodAnimalType)) {
        // Habitat must be on island, have animals, and the habitat must be close enough to home habitat
        if (foodHabitat.island != island || foodHabitat.InhabitantCount == 0) {
          continue;
        }

        if (TileHelpers.RealDistance(habitat.centerTile, foodHabitat.centerTile) > aValues.rangeConsideredNearPrey) {
          continue;
        }

        candidateHabitats.Add(foodHabitat);
      }
    }

    if (candidateHabitats.Count > 0) {
      candidateHabitats.Shuffle();

      Animal animal = null;

      foreach (var foodHabitat in candidateHabitats) {
        List<Animal> animals = ListPool<Animal>.Instance.Borrow();
        foodHabitat.FillListWithInhabitants(animals);

        animals.Shuffle();
        foreach (Animal otherAnimal in animals) {
          // Do not attack claimed ones and make sure it is on same island
          if (otherAnimal.isClaimed ||
              !island.IsPathPossible(fromTile, otherAnimal.centerTile, true)) {
            continue;
          }

          animal = otherAnimal;
          break;
        }
        ListPool<Animal>.Instance.Release(animals);

        if (animal != null) {
          break;
        }
      }
      ListPool<Habitat>.Instance.Release(candidateHabitats);

      // Are there no animals eligble
      if (animal == null) {
        finalTile = fromTile;
        return false;
      }

      bool animalAttacksFirst = animal.aValues.fightWhenAttackedByFollower;
      // Hunt result, decided now: prey that fights back meets this animal's fight roll, other prey
      // must fail its own flee roll for the hunt to succeed.
      bool escapeSuccess = animalAttacksFirst ? GetFightSuccessVsAnimal(animal) : !animal.GetFleeSuccessVsAnimal(this);
      finalTile = animal.centerTile;

      Order order = Order.Create().
          SetAndClear(Task.Unassigned, animal);
      order.AddAction(Sylatro.Action.Create<WalkToTarget>().
          Set(0, target: animal,
              run: false));
      order.AddAction(Sylatro.Action.Create<AnimalHuntAnimal>().Set(
              success: escapeSuccess,
              timeUnitsSpentAttacking: aValues.fightTime,
              timeUnitsSpentEating: aValues.carnivoreEatTime,
              attackTarget: animal)
          );

      finalTile = animal.centerTile;
      agent.AddOrder(order);
      return true;
    } else {
      // Check for followers as very last resort
      if (aValues.huntsFollowersAsLastResort && habitat.AllowedToHuntFollowers) {
        // Follower fallback: only followers on this island within range count. They are sorted by
        // world distance, and the nearest unclaimed reachable one is chosen.
        ListPool<Habitat>.Instance.Release(candidateHabitats);

        Follower follower = null;

        // First, find all followers on island and close enough without sorting out whether they are claimed or not
        List<Follower> candidateTargets = ListPool<Follower>.Instance.Borrow();
        foreach (City city in map.cities) {
          foreach (var cityFollower in city.followers) {
            if (cityFollower.island != island || TileHelpers.RealDistance(centerTile, cityFollower.centerTile) > aValues.rangeConsideredNearPrey) {
              continue;
            }

            candidateTargets.Add(cityFollower);
          }
        }

        if (candidateTargets.Count == 0) {
          finalTile = fromTile;
          ListPool<Follower>.Instance.Release(candidateTargets);
          return false;
        }

        candidateTargets.Sort((x, y) => Vector3.Distance(x.centerTile.point, centerTile.point).CompareTo(Vector3.Distance(y.centerTile.point, centerTile.point)));
        foreach (Follower candidate in candidateTargets) {
          if (candidate.isClaimed) {
            continue;
          }

          if (island.IsPathPossible(fromTile, candidate.centerTile, false)) {
            follower = candidate;
            break;
          }
        }
        ListPool<Follower>.Instance.Release(candidateTargets);

        if (follower) {
          // Hunt succeeds if this animal's fight roll beats the follower's fight damage; attack
          // and eating times are fixed at 2 and 3 units.
          bool escapeSuccess = aValues.fightStrength.RandomValue() > follower.GetFightDamage();
          finalTile = follower.centerTile;
          
          Order order = Order.Create().
              SetAndClear(Task.Unassigned, follower);
          order.AddAction(Sylatro.Action.Create<WalkToTarget>().
              Set(0, target: follower,
                  run: false));
          order.AddAction(Sylatro.Action.Create<AnimalHuntFollower>().Set(timeUnitsSpentAttacking: 2, timeUnitsSpentEating: 3,
              successfulHunt: escapeSuccess, attackTarget: follower));

          finalTile = follower.centerTile;
          agent.AddOrder(order);
          return true;
        }
      }
    }
    finalTile = fromTile;
    return false;
  }
  
  /// <summary>
  /// Collects habitat tiles of the food source types, nearest first as in GetFoodTile. It then
  /// queues a walk and a 5-unit EatVegetation on the first tile that is edible now and reachable.
  /// It returns whether such an order was added.
  /// </summary>
  protected virtual bool AddHerbivoreEatOrder(Tile fromTile, out Tile finalTile) {
    bool hasGrassForEating = false;
    bool doesFindPortions = false;

    // First preference will be close, grass tiles.
    int closestSqrDistance = int.MaxValue;

    using (var tilesPref1 = ListPool<Tile>.Instance.BorrowDisposable()) {
      AnimalValues avalues = aValues;
      foreach (var tile in habitat.Tiles) {
        bool tileTypeSuitable = false;
        foreach (var tileType in avalues.foodSourceTileTypes) {
          if (tile.type == tileType) {
            tileTypeSuitable = true;
            break;
          }
        }

        if (tileTypeSuitable) {
          int sqDistance = Map.GetSqrDistance(centerTile, tile);
          if (sqDistance < closestSqrDistance) {
            tilesPref1.value.Insert(0, tile);
            closestSqrDistance = sqDistance;
          } else {
            tilesPref1.value.Add(tile);
          }
        }
      }

      hasGrassForEating = tilesPref1.value.Count > 0;
      if (hasGrassForEating) {
        for (int i = 0; i < tilesPref1.value.Count; i++) {
          Tile tile = tilesPref1.value[i];
          if (!AnimalValues.IsTileEdible(tile.type, aValues)) {
            continue;
          }
          
          if (tile.island.IsPathPossible(centerTile, tile, true)) {
            Order order = Order.Create().SetAndClear(Task.Unassigned);
            order.AddAction(Action.Create<WalkToTarget>().
                Set(0, target: tile,
                    run: false));
            order.AddAction(Action.Create<EatVegetation>().Set(
                timeUnits: 5, foodTile: tile));

            finalTile = tile;
            agent.AddOrder(order);
            doesFindPortions = true;
            break;
          }
        }
      }
    }

    finalTile = fromTile;
    return doesFindPortions;
  }

  /// <summary>
  /// Claimed animals never start mating. With a partner the order walks there, interrupts the
  /// partner and mates.
  /// </summary>
  public virtual bool AddMateOrder(Tile fromTile, out Tile finalTile) {
    if (isClaimed) {
      finalTile = fromTile;
      return false;
    }

    Animal partner = GetPartner();
    if (partner) {
      fromTile = partner.centerTile;

      // Integer division sets the mating length: randiness 9 with randinessDecreaseDuringMating 2
      // gives 4 time units.
      int loweredRandiness = randiness / aValues.randinessDecreaseDuringMating;

      MultiClaimable claims = new MultiClaimable(2);
      claims.Add(this);
      claims.Add(partner);

      Order agentOrder = Order.Create();
      Order w = agentOrder.SetAndClear(Task.Unassigned, partner);
      
      w.AddAction(Action.Create<WalkToTarget>().
        Set(0, target: partner,
            run: false));

      w.AddAction(Action.Create<InterruptMatePartner>().
          Set(false, loweredRandiness, partner));

      // Lock-In with the partner.
      w.AddAction(Action.Create<Mate>().
          Set(false, loweredRandiness, partner, forShow: false));

      agent.AddOrder(w);
      finalTile = partner.centerTile;
      return true;
    } else {
      // With no partner and fewer than two animals at home, the animal moves its membership to the
      // first same-type habitat on this island that is reachable, has inhabitants and has room. It
      // still returns false.
      if (habitat.InhabitantCount < 2) { // pair needed to breed
        Habitat targetHabitat = null;
        foreach (var candidateHabitat in Map.current.GetHabitatsByAnimalType(animalType)) {
          if (candidateHabitat != habitat && candidateHabitat.island == island
              && candidateHabitat.InhabitantCount > 0
              && candidateHabitat.InhabitantCount < aValues.maxAnimalsInHabitat
              && island.IsPathPossible(centerTile, candidateHabitat.centerTile, false)) {
            targetHabitat = candidateHabitat;
            break;
          }
        }

        if (targetHabitat != null) { // move to habitat if available
          habitat.RemoveAnimal(this);
          targetHabitat.AddAnimal(this);
        }
      }
    }

    finalTile = fromTile;
    return false;
  }

  /// <summary>
  /// Appends a GeneralAnimalDecide action as the last step; the fight, flee and interrupt orders
  /// above all end with it. Subclasses can override it.
  /// </summary>
  public virtual void AddDecideActionToOrder(Order order) {
    order.AddAction(Action.Create<GeneralAnimalDecide>());
  }

  GameObject IWalkable.gameObject {
    get {
      return gameObject;
    }
  }
}
