/*
 * Defines the queued actions that animals and followers run inside orders. These cover an animal's
 * decide step, which fills its agent with hunt, eat, mate, strut and rest orders, along with
 * mating and mate interruption, destroying the agent or a target, dying, clearing a city's
 * diplomat, and timed building of cities, farms and huts. Each action is configured through a
 * chained Set call, started in Begin, and advanced by repeated Update calls that return Running
 * until it finishes. OnClear drops held references. ProtoMember fields are serialized, and the
 * construction actions redraw their site from the remaining time units in OnDeserialized and
 * spread their metal cost over the update ticks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

using Smooth.Dispose;
using Smooth.Algebraics;
using Smooth.Pools;
using Sylatro;
using HistoryEvents;

namespace Sylatro.Actions
{
  [ProtoContract(AsReferenceDefault = true)]
  public partial class GeneralAnimalDecide: AnimalAction
  {
    public override void OnClear()
    {}

    /// <summary>
    /// The trailing rest order that AddOrders always queues is not counted, so a Failure here still
    /// leaves that rest order on the agent.
    /// </summary>
    protected override Status Begin()
    {
      int actionCount = AddOrders();
      return actionCount > 0 ? Status.Success : Status.Failure;
    }

    #region AddOrders

    /// <summary>
    /// Queues orders on the agent until actionCountPerDecide counted ones exist, and returns that
    /// count. Each pass tries these in order: a hunt when on a killing spree or insatiably hungry,
    /// then a territorial attack, then eating, mating, strutting and resting. A hunt fills the
    /// count at once. nextTile carries the end tile of each planned order into the next planning
    /// call, so chained orders start where the previous one ends.
    /// </summary>
    int AddOrders()
    {
      int maxActionCount = animal.aValues.actionCountPerDecide;
      int actionCount = 0;
      Tile nextTile = animal.centerTile;
      int mateOrderCount = 0;
      // One failed mate search sets this, and later passes of the same decide skip mating.
      bool noMateTarget = false;
      // Set once an intruder has been found, so anger builds and the territorial branch runs at
      // most once per decide after that.
      bool checkedForTerritorialLegality = false;
      int eatOrderCount = 0;
      int eatOrderTries = 0;

      // CheckControl is tested at the top of every pass. When it returns true the loop stops and
      // only the fallback rest order is added.
      LoopControl.StartupControl(1000);
      while(actionCount < maxActionCount)
      {
        if(LoopControl.CheckControl($"Animal - {GetType()} Decide"))
        {
          break;
        }

        bool hasAdded = false;

        if(animal.isOnKillingSpree)
        {
          Follower target = null;
          Map map = Map.current;
          foreach(Follower f in map.followers)
          {
            // Takes the first unclaimed follower on the animal's island in map order. actionCount
            // then jumps to the maximum, so this hunt is the only counted order of the decide.
            if(animal.island == f.island && !f.isClaimed) { target = f; break; }
          }

          if(target != null)
          {
            Order o = Order.Create();
            Order orderHunt = o.SetAndClear(Task.Unassigned, target);

            // The hunt is marked successful only if a random roll from fightStrength exceeds the
            // follower's fight damage.
            bool attemptsToFight = animal.aValues.fightStrength.RandomValue() > target.GetFightDamage();

            orderHunt.AddAction(Action.Create<WalkToTarget>().Set(0, target: target, precise: true));
            orderHunt.AddAction(Action.Create<AnimalHuntFollower>().Set(attackTarget: target, successfulHunt: attemptsToFight));
            agent.AddOrder(orderHunt);

            nextTile = target.centerTile;
            animal.anger = 0;
            actionCount = maxActionCount;
            hasAdded = true;
          }
        }
        else if(animal.isInsatiablyHungry)
        {
          Animal target = null;
          Map map = Map.current;

          // The pooled list goes back to the pool right after the search; only the found reference
          // is kept.
          List<Animal> inhabitants = ListPool<Animal>.Instance.Borrow();
          animal.insatiableHungerTargetHabitat.FillListWithInhabitants(inhabitants);
          foreach(Animal a in inhabitants)
          {
            if(!a.isClaimed) { target = a; break; }
          }
          ListPool<Animal>.Instance.Release(inhabitants);
          
          if(target != null)
          {
            Order o = Order.Create();
            Order orderHunt = o.SetAndClear(Task.Unassigned, target);

            // Fight success is decided now, at planning time, and passed to the hunt action.
            bool success = animal.GetFightSuccessVsAnimal(target);
            
            orderHunt.AddAction(Action.Create<WalkToTarget>().Set(0, target: target, precise: true));
            orderHunt.AddAction(Action.Create<AnimalHuntAnimal>().Set(success: success, attackTarget: target));
            agent.AddOrder(orderHunt);

            nextTile = target.centerTile;
            animal.anger = 0;
            actionCount = maxActionCount;
            hasAdded = true;
          }
        }

        // Reached when neither hunting mode applies, or when that mode found no target.
        if(!hasAdded)
        {
          // Territorial
          if(animal.aValues.aggressiveTerritorialBehavior && !checkedForTerritorialLegality)
          {
            Animal animalTarget = animal.habitat.IntrudingAnimals().Where(a => !a.isClaimed).FirstOrDefault();
            if(animalTarget != null)
            {
              // The flag is set before the anger test. If the animal is not angry enough yet, the
              // continue leads to a pass that skips territory and plans eating or other orders
              // instead.
              BuildAnger();
              checkedForTerritorialLegality = true;
              if(!animal.IsAngryEnough) continue;

              // Against an intruder that fights back, success means winning the fight. Otherwise
              // success means the intruder fails to flee.
              bool defendSuccess = animalTarget.aValues.fightWhenAttackedByFollower
                ? animal.GetFightSuccessVsAnimal(animalTarget)
                : !animalTarget.GetFleeSuccessVsAnimal(animal);

              Order o = Order.Create();
              Order orderHunt = o.SetAndClear(Task.Unassigned, animalTarget);

              orderHunt.AddAction(Action.Create<WalkToTarget>().Set(0, target: animalTarget, precise: true));
              orderHunt.AddAction(Action.Create<AnimalHuntAnimal>().Set(success: defendSuccess, attackTarget: animalTarget));
              agent.AddOrder(orderHunt);

              nextTile = animalTarget.centerTile;
              animal.anger = 0;
              actionCount++;
              continue;
            }
            else
            {
              Follower target = animal.habitat.IntrudingFollowers().Where(f => !f.isClaimed).FirstOrDefault();
              if(target != null)
              {
                BuildAnger();
                checkedForTerritorialLegality = true;
                if(!animal.IsAngryEnough) continue;

                Order o = Order.Create();
                Order orderHunt = o.SetAndClear(Task.Unassigned, target);

                bool attemptsToFight = animal.aValues.fightStrength.RandomValue() > target.GetFightDamage();

                orderHunt.AddAction(Action.Create<WalkToTarget>().Set(0, target: target, precise: true));
                orderHunt.AddAction(Action.Create<AnimalHuntFollower>().Set(attackTarget: target, successfulHunt: attemptsToFight));
                agent.AddOrder(orderHunt);

                nextTile = target.centerTile;
                animal.anger = 0;
                actionCount++;
                continue;
              }
            }
          }
          bool shouldEat = animal.IsHungry;
          // Failed eat attempts are capped at 10 per decide, so an animal with nothing reachable
          // to eat stops retrying.
          bool tooManyEatOrders = eatOrderCount >= animal.aValues.orderLimitEat || eatOrderTries >= 10;

          // During the ravenous-animals fortune, ravenous types plan eating even when they are not
          // hungry.
          if(Values.Fortune.IsRavenousType(animal.animalType) && FortuneSystem.instance.isRavenousAnimals)
          {
            shouldEat = true;
          }

          if(shouldEat && !tooManyEatOrders)
          {
            // On success AddEatOrder returns the eat order's end tile through nextTile, and the
            // order counts toward both limits.
            if(animal.AddEatOrder(nextTile, out nextTile))
            {
              actionCount++;
              eatOrderCount++;
              continue;
            }
            else eatOrderTries++;
          }

          // Mating needs the animal to be randy and adult, with fertility still below
          // fertilityPop. That is the same threshold at which Mate plays its success animation.
          bool shouldMate = animal.IsRandy && animal.fertility < animal.aValues.fertilityPop && animal.IsAdult;
          bool tooManyMateOrders = mateOrderCount >= animal.aValues.orderLimitReproduction;

          if(shouldMate && !tooManyMateOrders && !noMateTarget)
          {
            if(animal.AddMateOrder(nextTile, out nextTile))
            {
              actionCount++;
              mateOrderCount++;
              continue;
            }
            else noMateTarget = true;
          }

          // For example, an idleWalkRestRatio of 0.3 gives roughly a 30% chance per pass to strut
          // instead of rest.
          bool doStruts = UnityEngine.Random.Range(0f, 1f) < animal.aValues.idleWalkRestRatio;

          // Struts
          if(doStruts)
          {
            // The order is created before it is known whether a strut path exists. If
            // AddStrutActionToOrder fails, the order is destroyed and the pass falls through to
            // resting.
            Order o = Order.Create().SetAndClear(Task.Unassigned, null);
            if(animal.AddStrutActionToOrder(o, nextTile, out nextTile))
            {
              agent.AddOrder(o);
              actionCount++;
              continue;
            }
            else { o.Destroy(); doStruts = false; }
          }
          
          // Rest
          if(!doStruts)
          {
            // A rest order always counts, so any pass that reaches here advances the loop.
            agent.AddOrder(Order.Create().SetAndClear(Task.Rest, null).AddAction(Action.Create<AnimalRest>().Set(false, animal.aValues.restTime.RandomValue())));
            actionCount++;
          }
        }
      }

      #region Default Rest Fallback

      // Queued after the loop whatever it did, including when it broke early, and passed to
      // AddDecideActionToOrder first. It is not part of the returned count.
      Order restOrder = Order.Create().SetAndClear(Task.Rest, null).AddAction(Action.Create<AnimalRest>().Set(false, animal.aValues.restTime.RandomValue()));
      animal.AddDecideActionToOrder(restOrder);
      agent.AddOrder(restOrder);

      #endregion

      return actionCount;
    }

    /// <summary>
    /// Anger rises only when territorialAngerBuildupThreshold is positive. With a threshold of
    /// zero, anger is unchanged and IsAngryEnough decides on its own.
    /// </summary>
    void BuildAnger()
    {
      if(animal.aValues.territorialAngerBuildupThreshold > 0)
        animal.anger++;
    }

    #endregion

    public override ITarget GetTarget() { return null; }
  }

  [ProtoContract(AsReferenceDefault = true)]
  public partial class InterruptMatePartner: AnimalAction
  {
    [ProtoMember(1)] Animal partner;

    public InterruptMatePartner Set(bool skipIfFailure = false, int timeUnitsOfMating = 0, Animal partner = null)
    {
      this.skipIfFailure = skipIfFailure;
      this.partner = partner;
      SetTimeUnits(timeUnitsOfMating);
      return this;
    }

    public override void OnClear()
    {
      partner = null;
    }

    [ProtoBeforeSerialization]
    void OnSerialize()
    {
      // A partner reference that tests false under Unity's object check is replaced with a real
      // null before writing.
      if(!partner) partner = null;
    }

    protected override Status Begin()
    {
      // Begin only checks that a partner exists. The interruption itself happens on the first
      // Update.
      if(partner == null) return Status.Failure;
      return Status.Running;
    }

    public override Status Update()
    {
      if(partner == null) return Status.Failure;
      // Hands the mating length to the partner along with this animal, then succeeds after this
      // single call.
      partner.InterruptToMate(animal, TimeUnits);
      return Status.Success;
    }

    public override ITarget GetTarget() { return partner; }
  }

  [ProtoContract(AsReferenceDefault = true)]
  public partial class Mate: AnimalAction
  {
    [ProtoMember(1)] Animal partner;
    /// <summary>
    /// When true, the mating runs its time and animation but leaves randiness, fertility and
    /// fertility boost unchanged.
    /// </summary>
    [ProtoMember(2)] bool forShow;

    public Mate Set(bool skipIfFailure = false, int timeUnits = 0, Animal partner = null, bool forShow = false)
    {
      this.skipIfFailure = skipIfFailure;
      this.partner = partner;
      this.forShow = forShow;
      SetTimeUnits(timeUnits);
      return this;
    }

    public override void OnClear()
    {
      partner = null;
    }

    [ProtoBeforeSerialization]
    void OnSerialize()
    {
      if(!partner) partner = null;
    }

    protected override Status Begin()
    {
      if(partner == null) return Status.Failure;
      // The love-making effect switched on here is switched off in End.
      animal.EnableLoveMakingEffect(true);
      animal.animation.Mate();
      InformationPanel.instance.Open("Ecology");
      return Status.Running;
    }

    public override Status Update()
    {
      // A partner that is gone or has died during mating makes the action fail.
      if(partner == null || !partner.alive) return Status.Failure;
      
      // Each tick spends one time unit. Once they are used up, the next Update picks the ending
      // animation and succeeds.
      if(TimeUnits > 0)
      {
        ModifyTimeUnits(-1);

        if(!forShow)
        {
          // Randiness drops by a fixed amount per tick and is clamped at zero.
          animal.randiness = Mathf.Max(animal.randiness - animal.aValues.randinessDecreaseDuringMating, 0);
          // Example: a boost of 2 adds 3 this tick and drops to 1, then adds 2 and drops to 0,
          // then adds 1 per tick after that.
          animal.fertility += 1 + animal.fertilityBoost;
          if(animal.fertilityBoost > 0) animal.fertilityBoost--;
        }
        
        return Status.Running;
      }
      else
      {
        // The success animation plays only when accumulated fertility has reached fertilityPop;
        // otherwise the animation just stops.
        if(animal.fertility >= animal.aValues.fertilityPop) animal.animation.Success();
        else animal.animation.Stop();
        return Status.Success;
      }
    }

    protected override void End()
    {
      animal.DisableLoveMakingEffect();
      base.End();
    }

    public override ITarget GetTarget() { return partner; }
  }
}

namespace Sylatro.Actions
{
  [ProtoContract]
  public partial class DestroySelf: Action
  {
    public DestroySelf Set(bool skipIfFailure = false)
    {
      this.skipIfFailure = skipIfFailure;
      return this;
    }

    protected override Status Begin()
    {
      // Destroys the agent's GameObject and keeps returning Running. The action never reports
      // success or failure by itself.
      UnityEngine.Object.Destroy(agent.gameObject);
      return Status.Running;
    }

    public override Status Update()
    {
      return Status.Running;
    }

    public override object GetTargetObject() { return agent; }

    public override void OnClear() {}

    public override ITarget GetTarget() { return null; }
  }

  [ProtoContract]
  public partial class DestroyTarget: Action
  {
    [ProtoMember(1)] IWalkable target;

    public DestroyTarget Set(IWalkable target = null, bool skipIfFailure = false)
    {
      this.target = target;
      this.skipIfFailure = skipIfFailure;
      return this;
    }

    [ProtoBeforeSerialization]
    void OnSerialize()
    {
      if(target == null) target = null;
    }

    protected override Status Begin()
    {
      // Succeeds in the same call, whether or not there was a target to destroy.
      if(target != null)
        UnityEngine.Object.Destroy(target.gameObject);
      return Status.Success;
    }

    public override object GetTargetObject() { return target; }

    public override void OnClear() { target = null; }

    public override ITarget GetTarget() { return target; }
  }

  [ProtoContract]
  public partial class Die: PerformerAction
  {
    /// <summary>
    /// Stays Unassigned unless Set supplies a cause.
    /// </summary>
    [ProtoMember(1)] CauseOfDeath causeOfDeath = CauseOfDeath.Unassigned;

    public Die Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, CauseOfDeath causeOfDeath = CauseOfDeath.Unassigned)
    {
      this.skipIfFailure = skipIfFailure;
      this.causeOfDeath = causeOfDeath;
      SetTimeUnits(timeUnitsAvailable);
      return this;
    }

    public override void OnClear() {}

    protected override Status Begin()
    {
      // Only a Follower performer is killed here with the stored cause. A SimpleFollower only
      // plays the death animation in Update.
      if(PerformerIsFollower)
      {
        Follower f = (Follower) performer;
        f.Kill(causeOfDeath);
      }
      return Status.Running;
    }

    public override Status Update()
    {
      if(PerformerIsFollower)
      {
        Follower f = (Follower) performer;
        if(f.followerAnimation) f.followerAnimation.Die();
      }
      if(PerformerIsSimpleFollower)
      {
        SimpleFollower f = (SimpleFollower) performer;
        if(f.followerAnimation) f.followerAnimation.Die();
      }

      // The death animation is requested on every tick until UpdateTimeUnits returns false, which
      // ends the action.
      if(UpdateTimeUnits()) return Status.Running;
      else return Status.Success;
    }

    public override ITarget GetTarget() { return null; }
  }

  [ProtoContract]
  public partial class DiplomatCleanup: SimpleFollowerAction
  {
    [ProtoMember(1, AsReference = true)] City city;

    public DiplomatCleanup Set(City city)
    {
      this.city = city;
      skipIfFailure = false;
      return this;
    }

    public override SimpleFollowerActionType Type => SimpleFollowerActionType.Diplomat;

    public override ITarget GetTarget() { return null; }

    public override void OnClear() {}

    protected override Status Begin()
    {
      // Sets the city's diplomat slot to None and succeeds at once. city must be non-null.
      city.cProps.diplomacy.Diplomat = Option<SimpleFollower>.None;
      return Status.Success;
    }
  }

  [ProtoContract]
  public partial class BuildCity: FollowerAction
  {
    /// <summary>
    /// Starts as a no-op delegate, so the invocation at completion needs no null check when nobody
    /// has subscribed.
    /// </summary>
    public static Action<Island> OnIslandPopulated = delegate(Island a) {};

    [ProtoMember(1)] public Tile target;
    [ProtoMember(2, AsReference = true)] public List<Tile> tiles;
    [ProtoMember(3)] public TileDomain domain;
    [ProtoMember(4)] ConstructionSite site;
    [ProtoMember(5)] float costPerUpdate;
    [ProtoMember(7)] public float metalCost;
    [ProtoMember(8)] public int extraFollowers = 0;
    [ProtoMember(9)] public int extraFood = 0;

    public override void OnClear()
    {
      target = null;
      tiles = null;
      domain = null;
      site = null;
    }

    public static bool IsValidTarget(Tile target)
    {
      return target != null && !target.IsCity();
    }

    public override FollowerActionType Type => FollowerActionType.BuildCity;

    /// <summary>
    /// Example: construction level 2 with a per-level discount of 0.1 gives 0.2, so a base cost of
    /// 100 becomes 80. The tech-tree amount is then subtracted from that.
    /// </summary>
    public static float GetMetalCost(City city)
    {
      int constructionLevel = city.cProps.expertise.GetLevel(ExpertiseType.Construction);
      float costDiscount = constructionLevel * Values.follower.constructionExpResourceDiscount;

      var cost = Values.follower.cityMetalCost;
      cost = cost * (1f - costDiscount);
      return cost - TechTree.Bonuses.BuildCityMetalCost();
    }

    /// <summary>
    /// domain must be non-null, because on completion the follower's new home tile is taken from
    /// it.
    /// </summary>
    public BuildCity Set(bool skipIfFailure = false, Tile target = null, List<Tile> tiles = null, TileDomain domain = null, float metalCost = 0, List<CommandmentFoundation> affectedBy = null, City previousCity = null, int extraFollowers = 0, int extraFood = 0)
    {
      this.skipIfFailure = skipIfFailure;
      this.target = target;
      this.tiles = tiles;
      this.domain = domain;
      this.metalCost = metalCost;
      this.extraFollowers = extraFollowers;
      this.extraFood = extraFood;
      return this;
    }

    /// <summary>
    /// A site restored from a save has its default decoration tiles added again and is redrawn for
    /// the remaining TimeUnits.
    /// </summary>
    public override void OnDeserialized(Order order, Agent agent)
    {
      base.OnDeserialized(order, agent);
      if(site)
      {
        site.OnDeserialized();
        site.AddDefaultDecorationTiles(follower.island);
        site.Decorate(TimeUnits);
      }
    }

    protected override Status Begin()
    {
      // The tech bonus is computed from the unreduced TimeUnits. Example: 50 units with a 0.2
      // construction bonus and a tech bonus of 3 give 0.8 × 50 − 3 = 37, and the cast drops
      // fractions. costPerUpdate then spreads metalCost over the reduced count.
      float constructionExpBonus = follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionPerExpertiseBonus;
      float techBonus = TechTree.Bonuses.BuildSpeed(TimeUnits);
      var newUnits = (1 - constructionExpBonus) * TimeUnits - techBonus;
      SetTimeUnits((int)newUnits);
      site = PrefabHelper.Spawn<ConstructionSite>(follower.map.constructionSitePrefab, follower.map.constructionSiteFolder);
      site.Initialize(target, ConstructionSite.Type.City, Option<City>.None);
      site.AddDefaultDecorationTiles(follower.island);
      site.Decorate(TimeUnits);
      costPerUpdate = metalCost / TimeUnits;

      follower.ActivateMoveCooldown();
      InformationPanel.instance.Open("GlobalFaith");
      // Charges zero metal and only tags the follower as constructing. The real metal is charged
      // per tick in Update.
      follower.SpendResource(Resource.Metal, 0, true, "CONSTRUCTING", 1f, false);
      follower.thoughtCollection.UnTriggerThought(ThoughtTrigger.ExcitedOceanJourney, storyMode: true);
      return Status.Running;
    }

    protected override void End()
    {
      // Destroys the site whether or not the city was finished, and clears the building flag only
      // if the follower still exists.
      UnityEngine.Object.Destroy(site.gameObject);
      site = null;
      if(follower) follower.SetBuildingCity(false);
    }

    protected override void OnSkipped()
    {
      base.OnSkipped();

      if(follower) follower.SetBuildingCity(false);
    }

    public override Status Update()
    {
      FollowerAnimation fanim = follower.followerAnimation;
      if(fanim)
      {
        fanim.LookToPoint(target.point);
        fanim.Build();
      }

      if(UpdateTimeUnits())
      {
        follower.SpendResource(Resource.Metal, costPerUpdate, true, string.Empty, 1f, true);
        site.StepDecoration();
        return Status.Running;
      }
      else
      {
        Map map = follower.map;
        Island island = follower.island;

        // The builder's home city is registered with CityCreator only for the duration of
        // CreateCity.
        CityCreator.GetInstance().SetLatestBuilderCity(follower.homeCity);
        City city = map.CreateCity(island, target, tiles, domain);
        CityCreator.GetInstance().ClearLatestBuilderCity();

        TileDomain oldDomain = follower.homeCity.followerDomain;
        var cityMoveOut = follower.homeCity;
        // The old hut tile is returned before homeTile is overwritten, and the follower leaves the
        // old city before joining the new one.
        oldDomain.ReturnFreeHutTile(follower.homeTile);
        cityMoveOut.RemoveFollower(follower);
        follower.homeCity = city;
        follower.homeTile = domain.TakeFreeHutTile(null);
        city.AddFollower(follower);
        city.cProps.storage.AddFood(extraFood);

        // The births run in follower.homeCity, which already points at the new city.
        if(extraFollowers > 0)
        {
          for(int i = 0; i < extraFollowers; i++)
          {
            follower.homeCity.BirthFollower();
          }
        }

        int childMoveOutAge = follower.homeCity.GetChildMoveOutAge;
        if(follower.children.Count > 0)
        {
          // Each child is parented under the follower's home hut, bound to the new city and marked
          // as no longer migrating. Children that can move out are queued at the new city.
          for(int i = 0; i < follower.children.Count; i++)
          {
            follower.children[i].thisChildFollower.transform.SetParent(follower.homeHut.transform);
            follower.children[i].myCity = city;
            follower.children[i].migrating = false;

            if(follower.children[i].CanMoveOut)
            {
              city.EnqueueGrownChild(follower.children[i]);
            }
          }
        }

        city.fillerHuts.ActivateFillerHutGroupByParentTile(follower.homeTile, true);
        // The home hut is moved onto the new home tile and initialized there.
        follower.homeHut.transform.position = follower.homeTile.point;
        follower.homeHut.Init();

        // A count of exactly one means this city is the island's only one.
        bool newIsland = city.island.cities.Count == 1;
        if(newIsland)
        {
          HistoryManager.AttemptAddHistoryEvent(new HistoryEvent(HistoryEvents.EventType.NewIsland));
          if(!city.island.hasEverBeenInhabited) city.island.hasEverBeenInhabited = true;
        }

        // The populate event and OnIslandPopulated fire only the first time an island is ever
        // populated, guarded by BeenPopulatedBefore. This is separate from the new-island history
        // event above.
        if(city.island.cities.Count == 1 && !city.island.BeenPopulatedBefore)
        {
          EventManager.Invoke(GameEvents.CityEvent.PopulateIsland(city));
          city.island.SetToPopulated();
          OnIslandPopulated(city.island);
        }

        // Fires only for a renamed follower whose old city was on a different island.
        if(follower.beenRenamed && cityMoveOut.island != island)
        {
          EventManager.Invoke(GameEvents.FollowerEvent.RenamedMigratedOcean());
        }

        AudioClip cityCreationSound = GlobalSFXStore.Store.eventNewSettlement;

        if(cityCreationSound) SFXPlayer.Instance.PlayOneShot(cityCreationSound, volume: 1);
        else Debug.LogWarning("Audioclip: eventNewSettlement is missing");

        return Status.Success;
      }
    }

    public override ITarget GetTarget() { return target; }

    /// <summary>
    /// Exposes IsValidTarget as a Predicate&lt;Tile&gt; for callers that take a delegate.
    /// </summary>
    public static Predicate<Tile> isValidTarget = IsValidTarget;
  }

  [ProtoContract]
  public partial class BuildFarm: FollowerAction
  {
    [ProtoMember(1)] public Tile target;
    [ProtoMember(2, AsReference = true)] public List<Tile> neighborTiles;
    [ProtoMember(3)] ConstructionSite site;
    [ProtoMember(4)] float costPerUpdate;

    [ProtoMember(5)] public float metalCost;

    public override FollowerActionType Type => FollowerActionType.BuildFarm;

    public override void OnClear()
    {
      target = null;
      neighborTiles = null;
      site = null;
    }

    /// <summary>
    /// The target and every close neighbor must pass IsValidTile, and no neighbor may be claimed.
    /// The pooled list is returned when the using block exits, including on the early returns.
    /// </summary>
    public static bool IsValidTargetWithNeighbors(Tile target)
    {
      if(!IsValidTile(target)) return false;
      using(var borrow = ListPool<Tile>.Instance.BorrowDisposable())
      {
        var neighbors = borrow.value;
        IslandGetters.GetCloseNeighbors(target.island, neighbors, target.x, target.y);

        foreach(var neighbor in neighbors)
        {
          if(!IsValidTile(neighbor) || neighbor.isClaimed) return false;
        }
        return true;
      }
    }

    /// <summary>
    /// A tile must be buildable, hold at least farmBuildMinEnergyAmount energy, have no ore and not
    /// be volcanic.
    /// </summary>
    public static bool IsValidTile(Tile target)
    {
      return target != null && TileHelpers.IsBuildable(target)
            && target.Energy >= Values.map.farmBuildMinEnergyAmount && !target.HasOre() && !(target.type == Tile.Type.Volcanic);
    }

    /// <summary>
    /// An empty list counts as valid.
    /// </summary>
    public static bool IsTileListValidForBegin(List<Tile> p_extraTiles)
    {
      for(int i = 0; i < p_extraTiles.Count; i++)
      {
        if(!IsValidTile(p_extraTiles[i])) return false;
      }
      return true;
    }

    public static float GetMetalCost(Follower follower)
    {
      return Values.follower.farmMetalCost;
    }

    public BuildFarm Set(bool skipIfFailure = false, Tile target = null, List<Tile> neighborTiles = null, float metalCost = 0)
    {
      this.skipIfFailure = skipIfFailure;
      this.target = target;
      this.neighborTiles = neighborTiles;
      this.metalCost = metalCost;
      return this;
    }

    public override void OnDeserialized(Order order, Agent agent)
    {
      base.OnDeserialized(order, agent);
      if(site)
      {
        site.OnDeserialized();
        site.AddDefaultDecorationTiles(follower.island);
        site.Decorate(TimeUnits);
      }
    }

    protected override Status Begin()
    {
      // Energy is checked again at start. A tile below the minimum fails before any site is
      // spawned or cost is charged.
      bool hasEnoughEnergy = target.Energy >= Values.map.farmBuildMinEnergyAmount;
      if(!hasEnoughEnergy) return Status.Failure;

      float constructionExpBonus = follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionPerExpertiseBonus;
      // Uses the same time reduction as BuildCity: expertise scales the units down, then the tech
      // amount is subtracted.
      var newUnits = (1 - constructionExpBonus) * TimeUnits - TechTree.Bonuses.BuildSpeed(TimeUnits);
      SetTimeUnits((int)newUnits);
      site = PrefabHelper.Spawn<ConstructionSite>(follower.map.constructionSitePrefab, follower.map.constructionSiteFolder);
      site.Initialize(target, ConstructionSite.Type.Farm, Option.Create(follower.homeCity));
      site.AddDefaultDecorationTiles(follower.island);
      site.Decorate(TimeUnits);
      costPerUpdate = metalCost / TimeUnits;
      follower.SpendResource(Resource.Metal, 0, true, "CONSTRUCTING", 1f, false);
      // The farm-built counter and the build event fire when construction starts, not when the
      // farm is created.
      AssociationList.Instance.AddActionCount(AssociationList.ActionCounter.FarmBuilt);
      EventManager.Invoke(GameEvents.BuildEvent.Build(GameEvents.BuildEvent.BuildType.Farm));

      return Status.Running;
    }

    public override Status Update()
    {
      FollowerAnimation fanim = follower.followerAnimation;
      if(fanim)
      {
        fanim.LookToPoint(target.point);
        fanim.Build();
      }

      if(UpdateTimeUnits())
      {
        follower.SpendResource(Resource.Metal, costPerUpdate, true, string.Empty, 1f, true);
        site.StepDecoration();
        return Status.Running;
      }

      Map map = follower.map;
      // The farm is made from target and neighborTiles and added to the builder's home city. That
      // city's expertise is then credited with one completed construction.
      var farm = map.CreateFarm(target, neighborTiles);
      follower.homeCity.AddFarm(farm);
      follower.homeCity.cProps.expertise.OnConstructionComplete(1);

      // The site is destroyed on completion; End also removes it if the build ends early.
      UnityEngine.GameObject.Destroy(site.gameObject);
      site = null;
      return Status.Success;
    }

    protected override void End()
    {
      // The site check is needed here because a completed build has already destroyed the site and
      // set it to null.
      if(site) UnityEngine.Object.Destroy(site.gameObject);
      site = null;
      base.End();
    }

    public override ITarget GetTarget() { return target; }

    public static Predicate<Tile> isValidTargetWithExtras = IsValidTargetWithNeighbors;
  }

  [ProtoContract]
  public partial class BuildHut: FollowerAction
  {
    [ProtoMember(1)] public ConstructionSite constructionSite;

    public override FollowerActionType Type => FollowerActionType.BuildHut;

    public override void OnClear()
    {
      constructionSite = null;
    }

    /// <summary>
    /// Defaults to 10 time units when no count is given.
    /// </summary>
    public BuildHut Set(bool skipIfFailure = false, ConstructionSite constructionSite = null, int timeUnits = 10)
    {
      this.skipIfFailure = skipIfFailure;
      this.constructionSite = constructionSite;
      SetTimeUnits(timeUnits);
      return this;
    }

    protected override Status Begin()
    {
      if(follower.followerAnimation) follower.followerAnimation.Build();
      return Status.Running;
    }

    public override void OnDeserialized(Order order, Agent agent)
    {
      base.OnDeserialized(order, agent);
      if(constructionSite)
      {
        constructionSite.OnDeserialized();
      }
    }

    public override Status Update()
    {
      UpdateTimeUnits();

      // Completion is checked after advancing, so the tick that uses the last unit also finishes
      // the build.
      if(TimeUnits <= 0)
      {
        if(follower.followerAnimation) follower.followerAnimation.Stop();
        // Completion unlocks the home city's next hut and then builds a new one.
        follower.homeCity.NextHutToUnlock.Unlock();
        follower.homeCity.BuildNewHut();
        return Status.Success;
      }
      else
      {
        // Decoration only advances on ticks that do not finish the build.
        if(constructionSite != null)
          constructionSite.StepDecoration();
      }

      return Status.Running;
    }

    protected override void End()
    {
      // Units left over mean the build stopped before completing, so the city may start a hut
      // again.
      if(TimeUnits > 0)
        follower.homeCity.canBuildHut = true;
    }

    public override void OnFailure()
    {
      // A failed build also allows the city to start a hut again.
      follower.homeCity.canBuildHut = true;
    }

    protected override void OnSkipped()
    {
      // A skipped build may never have begun, so its follower is unset; the site knows its city.
      constructionSite.Owner.ForEach(city => city.canBuildHut = true);
    }

    public override ITarget GetTarget() { return null; }
  }
}
