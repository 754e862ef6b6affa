/*
 * Runs wars between two cities on the same island and plays each one out through queued agent
 * orders. CreateAndAttack is the entry point. It calls Create, which checks the cities and picks a
 * battlefield through GenerateWarTiles. Attack then spawns warriors and leaders and scripts every
 * duel, raid and return in advance, so the result of each duel is rolled when the order is built.
 * Semaphores keep the phases in step. Each finished instance is stored in currentWars, and Update
 * polls these until one side's warrior list is empty, then calls CompleteWar to settle wins,
 * losses and opinions. OnWarStarted and OnWarEnded are static hooks that listeners use to follow
 * this lifecycle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Pools;
using ProtoBuf;
using System.Linq;

/// <summary>
/// RequireComponent makes Unity add a Map alongside this component, so the GetComponent call in
/// Awake always finds one.
/// </summary>
[RequireComponent(typeof(Map))]
[ProtoContract(AsReferenceDefault = true)]
public class War : MonoBehaviour
{
    #region Warning: Pools!
    /// <summary>
    /// Returns the live list rather than a copy, so anything a caller adds or removes changes what
    /// Update polls on the next frame.
    /// </summary>
    public List<Instance> CurrentWars
    {
        get { return currentWars; }
    }

    /// <summary>
    /// Unity's serializer skips this field because of NonSerialized, but protobuf still writes it
    /// as member 1, so active wars are saved only through the protobuf path.
    /// </summary>
    [NonSerialized]
    [ProtoMember(1)]
    List<Instance> currentWars = Memory.New<List<Instance>>();
    #endregion
    
    /// <summary>
    /// Inspector values in tiles. distanceBetweenArmies offsets each formation line from the
    /// battlefield center and leaderDistance places each leader further out. formationLineLength is
    /// half the length of a line. battlegroundRadius sizes the circle where fighters wander.
    /// raidTime is passed to RaidCity and also divides the loot into a per-second rate.
    /// </summary>
    [SerializeField]
    int battlegroundRadius, distanceBetweenArmies, formationLineLength, leaderDistance, raidTime;

    /// <summary>
    /// Fraction of the raided city's total stored resources that raiders take. For example, 1000
    /// stored at 0.25 gives 250 to split among the raiders.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    float raidStealPercentage;

    /// <summary>
    /// Cached in Awake. Attack uses it only to reach the follower prefab it spawns.
    /// </summary>
    Map map;

    static Predicate<Tile> bmm;


    /// <summary>
    /// Holds the state of one war. Protobuf saves only the fields tagged ProtoMember (cities,
    /// outcome flag, center tile, battleground, the warrior lists and the leaders). Formations,
    /// leader tiles, warReason and the stat fields are not written by protobuf.
    /// </summary>
    [Serializable]
    [ProtoContract(AsReferenceDefault = true)]
    public class Instance
    {
        [ProtoMember(1)]
        public City attackCity;
        [ProtoMember(2)]
        public City defendCity;
        /// <summary>
        /// Starts as true and is overwritten in Attack once the scripted duels decide which working
        /// list still has fighters.
        /// </summary>
        [ProtoMember(3)]
        public bool attackerWin = true;
        /// <summary>
        /// Set only when GenerateWarTiles succeeds. Later it serves as the leaders' victory target
        /// and the bulletin's snap position.
        /// </summary>
        [ProtoMember(4)]
        public Tile centerTile;
        /// <summary>
        /// Filled circle around the center with below-sea and mountain tiles removed. Defenders and
        /// idle winners walk to random tiles in it.
        /// </summary>
        [ProtoMember(5)]
        public List<Tile> battleground = Memory.New<List<Tile>>();

        /// <summary>
        /// GenerateWarTiles replaces both formation lists with fresh copies. Attack then empties
        /// them through TakeRandom as it gives each warrior a tile, so no two warriors march to the
        /// same tile.
        /// </summary>
        public List<Tile> attackerFormation = Memory.New<List<Tile>>();
        public List<Tile> defenderFormation = Memory.New<List<Tile>>();

        /// <summary>
        /// Spot behind each formation line where a leader waits. If the computed tile is off the
        /// map or blocked, a random formation tile is used instead.
        /// </summary>
        public Tile attackLeaderTile;
        public Tile defendLeaderTile;

        /// <summary>
        /// Full roster of spawned fighters for each side. UpdateWarriorsList prunes destroyed ones,
        /// and the war ends when either list is empty, so these lists are the live record of who is
        /// still fighting.
        /// </summary>
        [ProtoMember(8)]
        public List<SimpleFollower> attackers = Memory.New<List<SimpleFollower>>();
        [ProtoMember(9)]
        public List<SimpleFollower> defenders = Memory.New<List<SimpleFollower>>();

        /// <summary>
        /// Attack fills these with copies of the rosters and uses them as working lists. Each
        /// warrior scripted to lose a duel is removed, so afterwards they hold only the scripted
        /// survivors.
        /// </summary>
        [ProtoMember(10)]
        public List<SimpleFollower> queuedAttackers = Memory.New<List<SimpleFollower>>();
        [ProtoMember(11)]
        public List<SimpleFollower> queuedDefenders = Memory.New<List<SimpleFollower>>();

        /// <summary>
        /// Leaders are not in the attackers or defenders lists, so whether they live or die has no
        /// effect on IsWarOver or on the duel pairing.
        /// </summary>
        [ProtoMember(12)]
        public SimpleFollower attackLeader;
        [ProtoMember(13)]
        public SimpleFollower defendLeader;

        public ReasonForWar warReason = ReasonForWar.Hate;

        //Stats
        public int pillagedFarms;
        /// <summary>
        /// Number of the raided city's mines that are not also in the winning city's influence,
        /// which is the set the raiders are ordered to destroy.
        /// </summary>
        public int pillagedMines;
        /// <summary>
        /// Number of warriors left on the winning side after the duels are scripted. The raid
        /// orders are given to these warriors.
        /// </summary>
        public int survivorCount;
        /// <summary>
        /// Taken from each city's whole follower list when Attack starts, not from the number of
        /// warriors spawned.
        /// </summary>
        public int defendersStart;
        public int attackersStart;
        /// <summary>
        /// Both flags compare power that includes warrior count, while the duel odds use power
        /// without it.
        /// </summary>
        public bool equalMilitaryPower = true;
        public bool attackersHaveBestMilitary = true;

        /// <summary>
        /// Reading this property is not side-effect free: it first removes dead warriors from both
        /// rosters. Update reads it once per war each frame.
        /// </summary>
        public bool IsWarOver
        {
            get
            {
                UpdateWarriorsList();

                // An empty roster on either side ends the war. This includes a side that spawned
                // no warriors, which then ends on the first Update after registration.
                return attackers.Count <= 0 || defenders.Count <= 0;
            }
        }

        //This is to make sure that any warriors that have died are removed from the list
        void UpdateWarriorsList()
        {
            // After removing an element the index steps back, so the element that slid into slot i
            // is checked next instead of skipped. The unary ! relies on Unity's object bool, which
            // is false for destroyed followers.
            for (int i = 0; i < attackers.Count; i++)
            {
                // If the attacking city has been razed, every attacker is removed whatever its
                // state, which ends the war on the next check.
                if (!attackers[i] || attackCity.isRazed)
                {
                    attackers.Remove(attackers[i--]);
                }
            }

            for (int i = 0; i < defenders.Count; i++)
            {
                if (!defenders[i] || defendCity.isRazed)
                {
                    defenders.Remove(defenders[i--]);
                }
            }
        }

        /// <summary>
        /// Aborts a war in progress. Both rosters plus their leaders are gathered into pooled lists
        /// and each fighter gets a new order. Only when weDied is set does the side whose city
        /// equals cancellingCity die in place; all others walk home and are destroyed.
        /// </summary>
        public void Cancel(City cancellingCity, bool weDied = false)
        {
            List<SimpleFollower> attackersToCancel = ListPool<SimpleFollower>.Instance.Borrow();
            List<SimpleFollower> defendersToCancel = ListPool<SimpleFollower>.Instance.Borrow();

            attackersToCancel.AddRange(attackers);
            attackersToCancel.Add(attackLeader);
            defendersToCancel.AddRange(defenders);
            defendersToCancel.Add(defendLeader);
            // The kill flag is true only for the side belonging to the cancelling city. For
            // example, when the defender calls Cancel(defendCity, true), defenders die and
            // attackers go home.
            CancelFollowers(attackersToCancel, attackCity, weDied && attackCity == cancellingCity);
            CancelFollowers(defendersToCancel, defendCity, weDied && defendCity == cancellingCity);

            ListPool<SimpleFollower>.Instance.Release(attackersToCancel);
            ListPool<SimpleFollower>.Instance.Release(defendersToCancel);
        }

        /// <summary>
        /// Applies the same replacement order to every follower in the list. The home city is used
        /// only for the walk-home branch.
        /// </summary>
        void CancelFollowers(List<SimpleFollower> list, City homeCity, bool kill)
        {
            foreach (var follower in list)
            {
                var agent = follower.agent;
                // Existing orders are cleared first. Otherwise the new order would queue behind
                // the scripted duel, raid and return sequence and never run in time.
                agent.CancelAllOrders();
                var orderA = Sylatro.Order.Create()
                                  .SetAndClear(Sylatro.Task.Unassigned);
                if (kill)
                {
                    orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Die>()
                                               .Set(false, 5, CauseOfDeath.Unassigned));
                    orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.DestroySelf>());
                }
                else
                {
                    orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                               .Set(0, false, homeCity, false, false, true));
                    orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.DestroySelf>());
                }
                agent.AddOrder(orderA);
            }
        }
    }

    /// <summary>
    /// Both events start with an empty lambda, so Invoke can be called without a null check even
    /// when nobody has subscribed.
    /// </summary>
    public static event Action<Instance> OnWarStarted = a => { };
    public static event Action<Instance> OnWarEnded = a => { };


    void Awake()
    {
        map = GetComponent<Map>();
    }

    /// <summary>
    /// Full war start. If Create returns null, this returns null before any opinion, registration
    /// or UI change. Otherwise it scripts the fight, lowers the defender's opinion of the attacker
    /// and each of the defender's allies' opinions of it, and registers the instance for Update.
    /// The default reason here is Religion, while Create defaults to Hate.
    /// </summary>
    public Instance CreateAndAttack(City attacker, City defender, ReasonForWar reason = ReasonForWar.Religion)
    {
        var instance = Create(attacker, defender, reason);
        if (instance == null)
        {
            return null;
        }

        Attack(instance);

        defender.cityRelations.ChangeOpinionOfCity(attacker, OpinionAffectedBy.WagedWarOnUs);
        // Pooled list that the defender's friendly opinions are written into. It is released after
        // the instance is registered.
        var list = ListPool<CityOpinion>.Instance.Borrow();
        defender.cityRelations.GetAllFriendlyOpinions(list);
        foreach (var opinion in list)
        {
            if (opinion.areAllied)
            {
                opinion.theirCity.cityRelations.ChangeOpinionOfCity(attacker, OpinionAffectedBy.WagedWarOnAllies);
            }
        }

        // The instance is added only after Attack has filled the rosters, so the first IsWarOver
        // check sees real counts rather than the empty lists of a new instance.
        currentWars.Add(instance);
        ListPool<CityOpinion>.Instance.Release(list);
        TutorialFlags.Set(TutorialFlags.Flag.WarStarted);
        InformationPanel.instance.Open(nameof(War));
        return instance;
    }

    //Sets up a "war instance
    public Instance Create(City attacker, City defender, ReasonForWar reason = ReasonForWar.Hate)
    {
        // Pathing and tile lookups below all use the attacker's island, so a cross-island pair is
        // rejected with an error before any of them runs.
        if (attacker.island != defender.island)
        {
            Debug.LogError("Can not start war between cities on different islands");
            return null;
        }
        var island = attacker.island;

        var attackerCenterTile = attacker.centerTile;
        var defenderCenterTile = defender.centerTile;
        var path = ListPool<Point>.Instance.Borrow();
        island.FindPath(attackerCenterTile, defenderCenterTile, path, false);
        // An empty path means no route between the two centers. The pooled path list is returned
        // before bailing out.
        if (path.Count == 0)
        {
            Debug.LogWarning("Could not create war instance. No valid path found between cities.");
            ListPool<Point>.Instance.Release(path);
            return null;
        }

		// The cities and reason are set before the battlefield search because GenerateWarTiles
		// reads both cities from the instance.
		var instance = Memory.New<Instance>();

        instance.attackCity = attacker;
        instance.defendCity = defender;
        instance.warReason = reason;
        
        // Integer division picks the middle point. A 7-point path gives index 3.
        var start = path.Count / 2;
        var tilePoint = path[start];
        var centerTile = island.GetTile(tilePoint);
        var foundSpot = GenerateWarTiles(instance, centerTile);
        if(!foundSpot)
        {
            // Integer math divides before multiplying. A 20-point path gives 5 * 3 = 15, while a
            // 7-point path gives 1 * 3 = 3, which is the midpoint again.
            var a = path.Count / 4 * 3;
            if (a < path.Count)
            {
                tilePoint = path[a];
                centerTile = island.GetTile(tilePoint);
                foundSpot = GenerateWarTiles(instance, centerTile);
            }
        }

        if (!foundSpot)
        {
            // A path of 3 or fewer points gives index 0 here, the attacker's end of the path.
            tilePoint = path[path.Count / 4];
            centerTile = island.GetTile(tilePoint);
            foundSpot = GenerateWarTiles(instance, centerTile);
        }

        if (!foundSpot)
        {
            // Last try centers the fight on the defending city itself.
            tilePoint = instance.defendCity.centerTile;
            centerTile = island.GetTile(tilePoint);
            foundSpot = GenerateWarTiles(instance, centerTile);
        }

		// Released after all attempts so the success and failure returns below both give the path
		// back to the pool.
		ListPool<Point>.Instance.Release (path);

        if (!foundSpot)
        {
            Debug.LogWarning("Could not create war instance. Could not generate a battlefield.");
            return null;
        }
        
        // A missing clip only logs a warning, and the war is still created.
        AudioClip startWar = GlobalSFXStore.Store.eventWarStarted;
        if(startWar)
        {
			SFXPlayer.Instance.PlayOneShot(startWar, 1);
        }
        else
        {
            Debug.LogWarning("Audioclip: eventWarStarted is missing.");
        }
        // Fires before Attack has spawned anyone, so listeners see an instance whose rosters are
        // still empty.
        OnWarStarted.Invoke(instance);
        // Counted in Statistics as soon as Create succeeds, even when the caller never goes on to
        // Attack.
        Statistics.GetInstance().OnWar();
        return instance;
    }

    /// <summary>
    /// Tries one battlefield center. It lays two parallel lines of tiles on opposite sides of the
    /// center and keeps only valid tiles. Each line must have at least as many tiles as its city's
    /// warriors plus potential allied warriors. It then picks leader tiles behind the lines and
    /// cuts out the battleground circle. Only on full success are the formations copied into the
    /// instance. A failed try may already have set attackLeaderTile, which a later try overwrites.
    /// </summary>
    bool GenerateWarTiles(Instance instance, Tile centerTile)
    {
        //Generate formations
        var attackerFormation = ListPool<Tile>.Instance.Borrow();
        var defenderFormation = ListPool<Tile>.Instance.Borrow();
        var attackerCity = instance.attackCity;
        var defenderCity = instance.defendCity;
        var island = instance.attackCity.island;

        // Each x is halved before the difference while y is not, and the x offsets below are
        // doubled, so horizontal distance counts at half the y scale. For example, cities at
        // (10,4) and (30,8) give xDiff 10 and yDiff 4, so the armies are split along x.
        var xDiff = Mathf.Abs(attackerCity.centerTile.x / 2 - defenderCity.centerTile.x / 2);
        var yDiff = Mathf.Abs(attackerCity.centerTile.y - defenderCity.centerTile.y);
        var isNorthSouth = xDiff > yDiff;


        // The default negative sign puts the attacker's line on the lower-coordinate side of the
        // center. It is flipped when the attacker sits on the higher side of the split axis, so
        // each army lines up facing the other from its own side.
        var spotBetweenArmies = -this.distanceBetweenArmies;
        var locationOfLeader = -this.leaderDistance;

        if (isNorthSouth)
        {
            if (attackerCity.centerTile.x > defenderCity.centerTile.x)
            {
                spotBetweenArmies = -spotBetweenArmies;
                locationOfLeader = -locationOfLeader;
            }
        }
        else if (attackerCity.centerTile.y > defenderCity.centerTile.y)
        {
            spotBetweenArmies = -spotBetweenArmies;
            locationOfLeader = -locationOfLeader;
        }

        // When split along x, the line is vertical at x = center.x + 2*spot, running from y +
        // length to y - length. Otherwise it is horizontal at y = center.y + spot, running over x
        // ± 2*length. For example, center (50,40), spot -3 and length 4 give a line at x 44 from y
        // 44 to 36.
        var aa = new Point
        {
            x = isNorthSouth ? centerTile.x + spotBetweenArmies * 2 : centerTile.x + formationLineLength * 2,
            y = isNorthSouth ? centerTile.y + formationLineLength : centerTile.y + spotBetweenArmies
        };
        var bb = new Point
        {
            x = isNorthSouth ? centerTile.x + spotBetweenArmies * 2 : centerTile.x - formationLineLength * 2,
            y = isNorthSouth ? centerTile.y - formationLineLength : centerTile.y + spotBetweenArmies
        };

        IslandGetters.GetLine(island, attackerFormation, aa.x, aa.y, bb.x, bb.y);
        // Removing tiles and stepping the index back drops every water or mountain tile while
        // keeping the walk correct as the list shrinks.
        for (int i = 0; i < attackerFormation.Count; i++)
        {
            var tile = attackerFormation[i];
            if (!WarTileIsValid(tile))
            {
                attackerFormation.RemoveAt(i--);
            }
        }
        // Potential allies are counted because Attack may add one warrior from each qualifying
        // ally, and each warrior takes a formation tile of its own.
        var count = instance.attackCity.WarriorCount;
        count += instance.attackCity.PotentialAlliedWarriorCount;

        if (attackerFormation.Count < count)
        {
            // Every failure exit releases both pooled lists, since nothing kept in the instance
            // points into them.
            ListPool<Tile>.Instance.Release(attackerFormation);
            ListPool<Tile>.Instance.Release(defenderFormation);
            return false;
        }
        // The leader sits further out along the split axis, past its own line. For example, center
        // x 50, spot -3 and leader -2 give x = 50 - 6 - 4 = 40. GetTile can return null for an
        // off-map point, which is why null is checked before validity.
        instance.attackLeaderTile = island.GetTile(new Point
        {
            x = isNorthSouth ? centerTile.x + spotBetweenArmies * 2 + locationOfLeader * 2 : centerTile.x,
            y = isNorthSouth ? centerTile.y : centerTile.y + spotBetweenArmies + locationOfLeader
        });
        if (instance.attackLeaderTile == null || !WarTileIsValid(instance.attackLeaderTile))
        {
            instance.attackLeaderTile = attackerFormation.RandomElement().Value;
        }

        // Negating both offsets mirrors the layout to the opposite side for the defender.
        spotBetweenArmies = -spotBetweenArmies;
        locationOfLeader = -locationOfLeader;

        aa = new Point
        {
            x = isNorthSouth ? centerTile.x + spotBetweenArmies * 2 : centerTile.x + formationLineLength * 2,
            y = isNorthSouth ? centerTile.y + formationLineLength : centerTile.y + spotBetweenArmies
        };
        bb = new Point
        {
            x = isNorthSouth ? centerTile.x + spotBetweenArmies * 2 : centerTile.x - formationLineLength * 2,
            y = isNorthSouth ? centerTile.y - formationLineLength : centerTile.y + spotBetweenArmies
        };

        IslandGetters.GetLine(island, defenderFormation, aa.x, aa.y, bb.x, bb.y);
        for (int i = 0; i < defenderFormation.Count; i++)
        {
            var tile = defenderFormation[i];
            if (!WarTileIsValid(tile))
            {
                defenderFormation.RemoveAt(i--);
            }
        }

        count = instance.defendCity.WarriorCount;
        count += instance.defendCity.PotentialAlliedWarriorCount;

        // The defender's line gets the same capacity check, counting defending warriors plus their
        // potential allies.
        if (defenderFormation.Count < count)
        {
            ListPool<Tile>.Instance.Release(attackerFormation);
            ListPool<Tile>.Instance.Release(defenderFormation);
            return false;
        }
        instance.defendLeaderTile = island.GetTile(new Point
        {
            x = isNorthSouth ? centerTile.x + spotBetweenArmies * 2 + locationOfLeader * 2 : centerTile.x,
            y = isNorthSouth ? centerTile.y : centerTile.y + spotBetweenArmies + locationOfLeader
        });
        if (instance.defendLeaderTile == null || !WarTileIsValid(instance.defendLeaderTile))
        {
            instance.defendLeaderTile = defenderFormation.RandomElement().Value;
        }

        instance.centerTile = centerTile;

        // The radius is passed unscaled on both axes, unlike the formation offsets, which double
        // x.
        IslandGetters.GetFilledCircle(island, instance.battleground, centerTile.x, centerTile.y, battlegroundRadius);
        // Uses the same height rule as WarTileIsValid, so fighters are never sent to water or
        // mountain tiles.
        instance.battleground.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain);
        // Attack picks random battleground tiles for walking targets, so an empty circle makes
        // this center unusable.
        if (instance.battleground.Count == 0)
        {
            ListPool<Tile>.Instance.Release(attackerFormation);
            ListPool<Tile>.Instance.Release(defenderFormation);
            return false;
        }
        // The pooled lists are released just after, so their contents are copied into new lists
        // sized to fit instead of keeping the pooled instances.
        instance.attackerFormation = Memory.NewList<Tile>(attackerFormation.Count);
        instance.attackerFormation.AddRange(attackerFormation);
        instance.defenderFormation = Memory.NewList<Tile>(defenderFormation.Count);
        instance.defenderFormation.AddRange(defenderFormation);

        ListPool<Tile>.Instance.Release(attackerFormation);
        ListPool<Tile>.Instance.Release(defenderFormation);
        return true;
    }

    /// <summary>
    /// A tile is usable for war when it is neither below sea level nor a mountain. Every other
    /// height is accepted.
    /// </summary>
    bool WarTileIsValid(Tile tile)
    {
        return tile.height != Tile.Height.BelowSea && tile.height != Tile.Height.Mountain;
    }
    /// <summary>
    /// Power is (food * foodMultiplier + metal * metalMultiplier) * (1 + warfareLevel * bonus /
    /// 100), optionally times WarriorCount. For example, 100 food and 50 metal with multipliers 1
    /// and 2, level 2 and bonus 10 give 200 * 1.2 = 240, or 1200 with 5 warriors. A city with no
    /// warriors gets 0 when count is included.
    /// </summary>
    public static float CalculateMilitaryPower(City city, bool includeWarriorCount)
    {
        var gameValues = Values.follower;
        var storage = city.cProps.storage;
        var awesomeMultiplier = 1 + (city.cProps.expertise.GetLevel(ExpertiseType.Warfare) *
                                             gameValues.warfarePerExpertiseBonus / 100f);
        var power = (storage.GetStorageFood * gameValues.warfareFoodMultiplier
                     + storage.totalMetal * gameValues.warfareMetalsMultiplier) *
                    awesomeMultiplier;
        if (includeWarriorCount)
            power *= city.WarriorCount;

        return power;
    }

    /// <summary>
    /// Same formula at storage caps and the top warfare tier, times the follower cap when counts
    /// are included. It is the denominator in GetWarStrength.
    /// </summary>
    public static float GetMaximumMilitaryPower(bool includeWarriorCount)
    {
        var gameValues = Values.follower;
        var storageValues = Values.storage;
        // Uses the tier count minus one as the level, so with 4 tiers the multiplier is 1 + 3 *
        // bonus / 100.
        var expertiseTierCount = Values.expertise.warfareLevelTiers.Length - 1;
        var awesomeMultiplier = 1 + (expertiseTierCount * gameValues.warfarePerExpertiseBonus / 100f);
        var power = (storageValues.foodMax * gameValues.warfareFoodMultiplier
                     + storageValues.metalMax * gameValues.warfareMetalsMultiplier) *
                    awesomeMultiplier;
        if (includeWarriorCount)
            power *= Values.map.followerCap;

        return power;
    }

    /// <summary>
    /// Religion gives a Priest. Hate, BorderControl and Heckling give a Diplomat. Any other reason
    /// gives a General. Both leaders of a war share the result.
    /// </summary>
    SimpleFollower.Model GetLeaderModelFromWarReason(ReasonForWar reason)
    {
        SimpleFollower.Model model;

        switch(reason)
        {
            case ReasonForWar.Religion:
            model = SimpleFollower.Model.Priest;
            break;

            case ReasonForWar.Hate:
            case ReasonForWar.BorderControl:
            case ReasonForWar.Heckling:
            model = SimpleFollower.Model.Diplomat;
            break;

            default:
            model = SimpleFollower.Model.General;
            break;
        }

        return model;
    }

    /// <summary>
    /// Spawns both armies and queues every order in advance. First come marches to formation, then
    /// a shared wait and warm-up animations. Next is a pairing loop whose random rolls decide each
    /// duel and remove the loser. Winners then gather, kill half of the losing city's followers,
    /// wreck its non-shared mines, raid its storage and go home. Leaders wait on the same
    /// semaphores to close the war.
    /// </summary>
    void Attack(Instance instance)
    {
        var followerValues = Values.follower;

        var island = instance.attackCity.island;

        var attackCity = instance.attackCity;
        var defendCity = instance.defendCity;
        // Recorded before spawning, so these are city follower counts rather than the number of
        // warriors sent.
        instance.defendersStart = defendCity.followers.Count;
        instance.attackersStart = attackCity.followers.Count;
        var attackerMilitaryPower = CalculateMilitaryPower(attackCity, true);
        var defenderMilitaryPower = CalculateMilitaryPower(defendCity, true);
        var attackerForceOnly = CalculateMilitaryPower(attackCity, false);
        var defenderForceOnly =  CalculateMilitaryPower(defendCity, false);
        
		instance.equalMilitaryPower = attackerMilitaryPower == defenderMilitaryPower;
        instance.attackersHaveBestMilitary = attackerMilitaryPower > defenderMilitaryPower;
        // Chance that the attacker wins each duel: its share of the power that leaves out warrior
        // count. For example, 300 against 100 gives 0.75. When the defender's power with count is
        // 0 the chance is 0. The guard also keeps the denominator above zero, since positive power
        // with count means positive power without it.
        var attackersWin = defenderMilitaryPower > 0 ? attackerForceOnly / (attackerForceOnly + defenderForceOnly): 0;

		EventManager.Invoke (GameEvents.CityEvent.DoWar(attackCity));

        // Raised when one city's faith is at or above love while the other's is below hate, in
        // either order.
        if((attackCity.cProps.faith.IsFaithAtOrAboveLove && defendCity.cProps.faith.IsFaithBelowHate) ||
           (defendCity.cProps.faith.IsFaithAtOrAboveLove && attackCity.cProps.faith.IsFaithBelowHate))
        {
            EventManager.Invoke(GameEvents.CityEvent.WarBetweenDifferentFaith());
        }

        // Every follower whose CanSendWarrior is true has its cooldown reset and spawns one
        // warrior at its home hut, parented under its city and aimed at the defender.
        foreach (var follower in instance.attackCity.followers)
        {
            if (!follower.CanSendWarrior)
                continue;

            follower.ResetWarriorCooldown();
            var warrior = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab,
                                                             follower.homeHut.transform.position, Quaternion.identity,
                                                             attackCity.transform);

            instance.attackers.Add(warrior);

            warrior.Init(SimpleFollower.Model.Warrior, follower.homeCity, follower.homeTile, island, Resource.Undefined,
                         null, string.Empty);
            warrior.SetWarriorValues(instance.defendCity);
            warrior.reasonForWar = instance.warReason;
        }

        // sidesHelpedByAllies counts how many sides received allied help, at most one per side. 2
        // raises the both-sides-allied event.
        int sidesHelpedByAllies = 0;
        bool thisCityHelpedAlly = false;
        // Each ally of the attacker on the same island qualifies if it has warriors and is not
        // also allied to the defender. A qualifying ally contributes only its first ready
        // follower, because of the break. The flag is shared across all allies, so this side adds
        // at most one to sidesHelpedByAllies.
        foreach (var opinionDictionaryItem in instance.attackCity.cityRelations.opinionsOfOthers)
        {
            if (!opinionDictionaryItem.Value.areAllied)
                continue;

            var city = opinionDictionaryItem.Key;
            if (city.island != instance.attackCity.island)
                continue;

            if (city.WarriorCount <= 0)
                continue;

            if (city.cityRelations.IsAlliedToCity(instance.defendCity))
                continue;

            foreach (var follower in city.followers)
            {
                if (!follower.CanSendWarrior)
                    continue;

                follower.ResetWarriorCooldown();
                var warrior = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab,
                                                                 follower.homeHut.transform.position,
                                                                 Quaternion.identity,
                                                                 city.transform);
                instance.attackers.Add(warrior);

                warrior.Init(SimpleFollower.Model.Warrior, follower.homeCity, follower.homeTile, island, Resource.Undefined,
                             null, string.Empty);
                warrior.SetWarriorValues(instance.defendCity);
                warrior.reasonForWar = ReasonForWar.HelpingAllies;

                thisCityHelpedAlly = true;
                break;
            }
        }
        if (thisCityHelpedAlly)
        {
            sidesHelpedByAllies++;
            // Cleared so the defender's ally loop starts without carrying over the attacker side's
            // result.
            thisCityHelpedAlly = false; //reset just in case
        }

        foreach (var follower in instance.defendCity.followers)
        {
            if (!follower.CanSendWarrior)
                continue;

            follower.ResetWarriorCooldown();
            var warrior = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab,
                                                             follower.homeHut.transform.position,
                                                             Quaternion.identity, defendCity.transform);
            instance.defenders.Add(warrior);

            warrior.Init(SimpleFollower.Model.Warrior, follower.homeCity, follower.homeTile, island,
                         Resource.Undefined, null, string.Empty);
            warrior.SetWarriorValues(instance.attackCity);

            // Each defender spawned overwrites this target, so the last one spawned ends up as the
            // tracked latest warrior.
            DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.LatestWarrior, warrior.tutorialFocus.gameObject);
        }

        //ADD allies to defender
        foreach (var opinionDictionaryItem in instance.defendCity.cityRelations.opinionsOfOthers)
        {
            if (!opinionDictionaryItem.Value.areAllied)
                continue;

            var city = opinionDictionaryItem.Key;
            if (city.island != instance.defendCity.island)
                continue;

            if (city.WarriorCount <= 0)
                continue;

            if (city.cityRelations.IsAlliedToCity(instance.attackCity))
                continue;

            foreach (var follower in city.followers)
            {
                if (!follower.CanSendWarrior)
                    continue;

                follower.ResetWarriorCooldown();
                var warrior = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab,
                                                                 follower.homeHut.transform.position,
                                                                 Quaternion.identity,
                                                                 city.transform);
                instance.defenders.Add(warrior);

                warrior.Init(SimpleFollower.Model.Warrior, follower.homeCity, follower.homeTile, island, Resource.Undefined,
                             null, string.Empty);
                warrior.SetWarriorValues(instance.attackCity);
                warrior.reasonForWar = ReasonForWar.HelpingAllies;

                thisCityHelpedAlly = true;
                break;
            }
        }

        if (thisCityHelpedAlly)
        {
            sidesHelpedByAllies++;
        }

        // A value of 2 means both sides received at least one allied warrior.
        if(sidesHelpedByAllies == 2)
        {
            EventManager.Invoke(GameEvents.CityEvent.WarWithAllies());
        }


        SimpleFollower.Model leaderModel = GetLeaderModelFromWarReason(instance.warReason);

        // Leaders spawn at their city's center rather than at a hut, and are kept outside the
        // rosters, so they never join duel pairing or count toward the war ending.
        instance.attackLeader = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, attackCity.centerTile.point,
                                                                   Quaternion.identity, attackCity.transform);
        instance.attackLeader.Init(leaderModel, attackCity, attackCity.centerTile, island,
                                   Resource.Undefined, null, string.Empty);
        instance.attackLeader.SetBillboard(SFBillboard.Task.War);
        instance.attackLeader.SetWarriorValues(defendCity);
        instance.attackLeader.reasonForWar = instance.warReason;
        instance.attackLeader.IsWarLeader = true;
        
        instance.defendLeader = PrefabHelper.Spawn<SimpleFollower>(map.simpleFollowerPrefab, defendCity.centerTile.point,
                                                                   Quaternion.identity, defendCity.transform);
        instance.defendLeader.Init(leaderModel, defendCity, defendCity.centerTile, island,
                                   Resource.Undefined, null, string.Empty);
        instance.defendLeader.SetBillboard(SFBillboard.Task.War);
        instance.defendLeader.SetWarriorValues(attackCity);
        instance.defendLeader.IsWarLeader = true;

        // New lists copied from the rosters. The duel loop removes losers from these copies only,
        // so the rosters still list everyone until UpdateWarriorsList sees them destroyed.
        instance.queuedAttackers = new List<SimpleFollower>(instance.attackers);
        instance.queuedDefenders = new List<SimpleFollower>(instance.defenders);

        // semaphores gets one entry per warrior for reaching formation. finishSemaphore gets two
        // per duel, one signalled by each fighter. ReturnSemaphores gets one per raider, signalled
        // after its raid.
        var semaphores = Memory.New<List<Sylatro.Actions.Semaphore>>();
        var finishSemaphore = Memory.New<List<Sylatro.Actions.Semaphore>>();
        var ReturnSemaphores = Memory.New<List<Sylatro.Actions.Semaphore>>();
        var attackers = instance.queuedAttackers;
        var defenders = instance.queuedDefenders;



        // First phase for attackers: walk to a formation tile taken from the list, then signal
        // this warrior's arrival semaphore.
        foreach (var follower in attackers)
        {
            var sema = Memory.New<Sylatro.Actions.Semaphore>();
            semaphores.Add(sema);

            var orderA = Sylatro.Order.Create()
                                     .SetAndClear(Sylatro.Task.WarAttacking);
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                        .Set(0, false, instance.attackerFormation.TakeRandom(), false, false, false));
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.SignalSemaphore>()
                                        .Set(sema, false));
            follower.agent.AddOrder(orderA);
        }

        foreach (var follower in defenders)
        {
            var sema = Memory.New<Sylatro.Actions.Semaphore>();
            semaphores.Add(sema);

            var orderA = Sylatro.Order.Create()
                                     .SetAndClear(Sylatro.Task.WarDefending);
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                        .Set(0, false, instance.defenderFormation.TakeRandom(), false, false, false));
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.SignalSemaphore>()
                                        .Set(sema, false));
            follower.agent.AddOrder(orderA);
        }

        // Second phase for everyone: wait until every warrior has signalled arrival, then play two
        // random animations at random enemies. Unity's int Range excludes its upper bound, so
        // picks run from enum index 4 to the last index and the first four values are never
        // chosen.
        foreach (var follower in attackers.Concat(defenders))
        {
            var numOfanimations = Enum.GetNames(typeof(Sylatro.Actions.Warrior.Animation)).Length;
            var rndAnim = UnityEngine.Random.Range(4, numOfanimations);
            var rndAnim2 = UnityEngine.Random.Range(4, numOfanimations);
            // Side is decided by membership in the working attacker list, which at this point
            // still holds every attacker.
            var isAttacker = attackers.Contains(follower);
            var enemyFormation = isAttacker ? instance.defenders : instance.attackers;

            Sylatro.Order orderA;

                orderA = Sylatro.Order.Create()
                                         .SetAndClear(Sylatro.Task.WarAttacking);
                orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WaitForSemaphores>()
                                              .Set(semaphores, Sylatro.Actions.WaitForSemaphores.State.All, false, true,
                                                   enemyFormation.RandomElement().Value, null));
                orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                                              .Set((Sylatro.Actions.Warrior.Animation)rndAnim,
                                                   enemyFormation.RandomElement().Value,
                                                   3, false, true));
                orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                                              .Set((Sylatro.Actions.Warrior.Animation)rndAnim2,
                                                   null, 2, false, true));
                follower.agent.AddOrder(orderA);
        }

        // Holds warriors that have already been given a duel. On later duels they open with a
        // ShieldBang, and as winners they skip the walk to the battleground.
        var shieldBangers = HashSetPool<SimpleFollower>.Instance.Borrow();
        var attackerIndex = 0;
        var defenderIndex = 0;
        // Each pass pairs one attacker with one defender and scripts exactly one of them to die,
        // removing that one from its working list. The winner stays and may be paired again. The
        // loop stops as soon as either side has nobody left, which gives the battle's overall
        // result.
        while (attackers.Count > 0 || defenders.Count > 0)
        {
            var attacker = attackers.Count < attackerIndex ? attackers[attackerIndex++] : 
                           attackers.Count > 0 ? attackers.RandomElement().Value : null;

            if (attacker == null)
                break;

            var defender = defenders.Count < defenderIndex ? defenders[defenderIndex++] :
                           defenders.Count > 0 ? defenders.RandomElement().Value : null;

            if (defender == null)
                break;

            // Coin flip that adds an extra pause plus a second strike or parry on both fighters'
            // scripts.
            var oneTwo = UnityEngine.Random.Range(0, 2) == 0;

            // The attacker signals semaX and waits on semaY, and the defender does the reverse, so
            // neither starts the exchange until both have arrived. Both go into finishSemaphore,
            // which winners and leaders wait on before moving on.
            var semaX = Memory.New<Sylatro.Actions.Semaphore>();
            var semaY = Memory.New<Sylatro.Actions.Semaphore>();
            finishSemaphore.Add(semaX);
            finishSemaphore.Add(semaY);

            // The attacker wins this duel when its chance beats a uniform roll. With a chance of
            // 0.75, a roll of 0.6 is an attacker win and a roll of 0.8 is a loss.
            var winRandom = UnityEngine.Random.value;
            bool attackerMoreLikely = attackersWin > winRandom;

            var orderA = Sylatro.Order.Create()
                .SetAndClear(Sylatro.Task.WarAttacking);
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                         .Set(0, false, defender, true, false, false));
            bool shieldBang = shieldBangers.Contains(attacker);
            if (shieldBang)
            {
                orderA.AddAction(
                                Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                                      .Set(Sylatro.Actions.Warrior.Animation.ShieldBang, defender, 1, false,
                                           false));
            }
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.SignalSemaphore>()
                                         .Set(semaX));
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WaitForSemaphore>()
                                         .Set(semaY, true, false, defender));

            // The winner attacks and the loser optionally parries. The loser then waits, dies and
            // destroys itself, and is dropped from its working list so it cannot be paired again.
            if (attackerMoreLikely)
            {
                orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                      .Set(Sylatro.Actions.Warrior.Animation.Attack, defender, 2, false, true));
                if (oneTwo)
                {
                    
                    orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Wait>()
                        .Set(true, 1));
                    orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                        .Set(Sylatro.Actions.Warrior.Animation.Attack, defender, 2, false, true));
                }
               
                
            }
            else
            {
                if (oneTwo)
                {

                    orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Wait>()
                        .Set(true,1));
                    orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                            .Set(Sylatro.Actions.Warrior.Animation.Defend, defender, 2, false, true));
                }
                orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Wait>()
                      .Set(true, 2));
                orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.Die>()
                                             .Set(true, 5, CauseOfDeath.Unassigned));
                orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.DestroySelf>());
                attackers.Remove(attacker);
            }
            attacker.agent.AddOrder(orderA);

            //Counter attacker
            var orderB = Sylatro.Order.Create()
                                     .SetAndClear(Sylatro.Task.WarAttacking);
            // The defender does not walk to its opponent as the attacker does. It heads for a
            // random battleground tile, and the attacker comes to it.
            orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                          .Set(0, false, instance.battleground.RandomElement().Value, true, false,
                               false));
            bool shieldBang2 = shieldBangers.Contains(defender);
            if (shieldBang2)
            {
                orderB.AddAction(
                                 Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                                       .Set(Sylatro.Actions.Warrior.Animation.ShieldBang, attacker, 1, false,
                                            false));
            }
            orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.SignalSemaphore>()
                                         .Set(semaY));
            orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.WaitForSemaphore>()
                                         .Set(semaX, true, false, attacker));

            // The defender's script is the opposite of the attacker's: it strikes only when the
            // attacker's roll failed and otherwise runs the losing sequence.
            if (!attackerMoreLikely)
            {
                orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                      .Set(Sylatro.Actions.Warrior.Animation.Attack, attacker, 2, false, true));
                if (oneTwo)
                {
                    orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Wait>()
                        .Set(true, 1));
                    orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                        .Set(Sylatro.Actions.Warrior.Animation.Attack, defender, 2, false, true));
                }
            }
            else
            {
                if (oneTwo)
                {
                    orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Wait>()
                        .Set(true,1));
                    orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                            .Set(Sylatro.Actions.Warrior.Animation.Defend, attacker, 2, false, true));
                }

                orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Wait>()
                                              .Set(true, 1));
                orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Die>()
                                             .Set(true, 5, CauseOfDeath.Unassigned));
                orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.DestroySelf>());
                defenders.Remove(defender);
            }

            defender.agent.AddOrder(orderB);

            // Both fighters are marked after their first duel, so any later duel they are paired
            // into opens with a ShieldBang.
            if (!shieldBangers.Contains(attacker))
                shieldBangers.Add(attacker);
            if (!shieldBangers.Contains(defender))
                shieldBangers.Add(defender);
        }

        // Whichever working list still has fighters decides the war. If the attacker list is
        // empty, including when nobody attacked at all, the defenders win.
        instance.attackerWin = attackers.Count > 0;
        var winners = instance.attackerWin ? attackers : defenders;
		instance.survivorCount = winners.Count;

        // Winners' orders queue after their own duel orders. A winner that never dueled walks into
        // the battleground first. Each then celebrates, waits until every duel semaphore has
        // fired, and celebrates again.
        foreach (var winner in winners)
        {
            var orderB = Sylatro.Order.Create()
                                     .SetAndClear(instance.attackerWin ? Sylatro.Task.WarAttacking : Sylatro.Task.WarDefending);

            if (!shieldBangers.Contains(winner))
            {
                orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                             .Set(0, false, instance.battleground.RandomElement().Value, true, false,
                                                  false)); //"Wait for your comrades inside the rings"
            }
            orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                          .Set(Sylatro.Actions.Warrior.Animation.Victory, null, 0, false, false));

            orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.WaitForSemaphores>()
                                         .Set(finishSemaphore, Sylatro.Actions.WaitForSemaphores.State.All, true, true)); //"Wait for your comrades to fall/kill"
            orderB.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                          .Set(Sylatro.Actions.Warrior.Animation.Victory, null, 0, false, true));
            winner.agent.AddOrder(orderB);
        }

        // The loser's city is the one raided, so the attacker's own city is looted when the attack
        // fails.
        var winningTask = instance.attackerWin ? Sylatro.Task.WarAttacking : Sylatro.Task.WarDefending;
        var winningCity = instance.attackerWin ? instance.attackCity : instance.defendCity;
        var raidedCity = instance.attackerWin ? instance.defendCity : instance.attackCity;

        //Looting Loot List
        var raiders = winners;
        
        // Mines of all four kinds in the raided city's influence, minus any also in the winning
        // city's influence, are the ones to destroy.
        var list = ListPool<Mine>.Instance.Borrow();
        var victims = ListPool<Follower>.Instance.Borrow();
        
        var mines = raidedCity.influence.metalMines.Concat(raidedCity.influence.gemMines)
                                                   .Concat(raidedCity.influence.goldMines)
                                                   .Concat(raidedCity.influence.obsidianMines);
        list.AddRange(mines);


        var expanded =  winningCity.influence.metalMines.Concat(winningCity.influence.gemMines)
                                   .Concat(winningCity.influence.goldMines)
                                   .Concat(winningCity.influence.obsidianMines);
        foreach (var mine in expanded)
        {
            list.Remove(mine);
        }
        

        instance.pillagedMines = list.Count;

        // Half the raided city's followers, rounded down, are removed at random, and the rest
        // become victims. For example, 9 followers lose 4 from the list, leaving 5 to be killed.
        victims.AddRange(raidedCity.followers);
        for (int i = 0, count = raidedCity.followers.Count / 2; i < count; i++)
        {
            victims.RemoveAt(UnityEngine.Random.Range(0, victims.Count));
        }
        
        // Each raider first takes one victim. Only when no victims remain does it take one mine
        // instead. TakeRandom removes what it returns, so no target is given out twice in this
        // pass.
        foreach (var follower in raiders)
        {
            var willKillBeforeRaid = false;
            var killThis = victims.Count > 0 ? victims.TakeRandom() : null;
            if (killThis != null)
            {
                willKillBeforeRaid = true;
                follower.agent.AddOrder(GenerateKillFollowerOrder(killThis, winningTask));
            }

            if (!willKillBeforeRaid)
            {
                var destroyThis = list.Count > 0 ? list.TakeRandom() : null;
                if (destroyThis != null)
                {
                    willKillBeforeRaid = true;
                    follower.agent.AddOrder(GenerateDestroyMineOrder(destroyThis, winningTask));
                }
            }
        }

        // Whatever victims and mines are left go to random raiders, so one raider may get several
        // extra kill or wreck orders.
        foreach (var follower in victims)
        {
            var randomFollower = raiders.RandomElement().Value;
            randomFollower.agent.AddOrder(GenerateKillFollowerOrder(follower, winningTask));
        }

        foreach (var mine in list)
        {
            var raider = raiders.RandomElement().Value;
            raider.agent.AddOrder(GenerateDestroyMineOrder(mine, winningTask));
        }

        // Loot is cast to int, split evenly across raiders, then spread over raidTime, with at
        // least 1 per second. For example, 1000 stored at 0.3 gives 300, 4 raiders give 75 each,
        // and a raidTime of 10 gives 7 per second. A raidTime of 0 gives 1.
        var raidableAmount =
            (int)(raidedCity.cProps.storage.GetTotalResourceAmounts() 
            * raidStealPercentage);
        var amountPerSituation = raidableAmount / raiders.Count;
        var amountPerSecond = Mathf.Max(1, raidTime > 0 ? amountPerSituation / raidTime : 0);
        
        // Queued after the kill and mine orders, so each raider only walks to the enemy center to
        // raid once its assigned killing and wrecking is done.
        foreach (var follower in raiders)
        {
            var orderA = Sylatro.Order.Create()
                                     .SetAndClear(winningTask);
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                          .Set(0, false, raidedCity.centerTile, false, false, false));
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.RaidCity>()
                  .Set(true, raidTime, raidedCity, winningCity, amountPerSecond));
            follower.agent.AddOrder(orderA);

        }
        
        // Each raider signals its own return semaphore when its raid ends. The winning leader
        // waits on all of these before stopping the raid ambience.
        foreach (var follower in raiders)
        {
            var sema = Memory.New<Sylatro.Actions.Semaphore>();
            ReturnSemaphores.Add(sema);
            var orderA = Sylatro.Order.Create()
                .SetAndClear(winningTask);
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.SignalSemaphore>()
                .Set(sema)); //"Return to your city after your pillaging"
            follower.agent.AddOrder(orderA);
        }

        var returnedFollower = 0;
        
        // The last order walks each raider to its own city's center, hands it back through
        // WarriorReturn and removes the warrior object.
        foreach (var follower in raiders)
        {
            returnedFollower++;
            var city = follower.GetCity();
            var orderA = Sylatro.Order.Create()
                .SetAndClear(winningTask);

            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                .Set(0, false, city.centerTile, false, false, false)); //"Walk to the CENTER of the city"
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WarriorReturn>()
                .Set(city, true));
            orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.DestroySelf>());
            follower.agent.AddOrder(orderA);
        }

        // Number of path points cut from the end, so the winning leader stops short of the enemy
        // center instead of walking into it.
        var distance = 5; //squares away from respective cities
        // Attacking leader: walk to its tile and wait for every duel to finish. If the attackers
        // won, it celebrates, walks near the defender's center, and waits for all raiders, whose
        // callback stops the raid ambience. In every case it then walks home and is destroyed.
        var orderC = Sylatro.Order.Create()
                                 .SetAndClear(Sylatro.Task.WarAttacking);
        orderC.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                      .Set(0, false, instance.attackLeaderTile, false, false, false));
        orderC.AddAction(Sylatro.Action.Create<Sylatro.Actions.WaitForSemaphores>()
                                      .Set(finishSemaphore, Sylatro.Actions.WaitForSemaphores.State.All, false, true,
                                           instance.defendLeader, null));
        
        if (instance.attackerWin)
        {
            orderC.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                                            .Set(Sylatro.Actions.Warrior.Animation.Victory, instance.centerTile, 
                                            2, false, true));
            var attackerPath = ListPool<Point>.Instance.Borrow();
            island.FindPath(instance.attackLeaderTile, instance.defendCity.centerTile, attackerPath);
            // Only paths longer than the cut are trimmed. A 12-point path keeps 7, ending 5 steps
            // short, while a path of 5 or fewer points is kept whole.
            if (attackerPath.Count > distance)
            {
                for(var i = 0; i < distance; i++)
                {
                    attackerPath.RemoveAt(attackerPath.Count - 1);
                }
            }
            // An empty path leaves no intermediate stop, and the leader goes straight on to the
            // wait for returning raiders.
            var slightlyAwayLocationA = attackerPath.Count > 0 ? island.GetTile(attackerPath.Last()) : null;
            ListPool<Point>.Instance.Release(attackerPath);

            if (slightlyAwayLocationA != null)
                orderC.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                                .Set(0, false, slightlyAwayLocationA));

            // The callback runs on the raided city, which here is the defender, and stops its raid
            // ambience once every raider has signalled.
            orderC.AddAction(Sylatro.Action.Create<Sylatro.Actions.WaitForSemaphores>()
                                          .Set(ReturnSemaphores, Sylatro.Actions.WaitForSemaphores.State.All, true, true,
                                               instance.defendCity, () =>
                                               {
                                                   raidedCity.cProps.citySound.StopRaidAmbience();
                                               })); //"Wait Until the pillagers are back..."
        }
        orderC.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                      .Set(0, false, instance.attackCity.centerTile, !instance.attackerWin, false, false));
        orderC.AddAction(Sylatro.Action.Create<Sylatro.Actions.DestroySelf>()
                .Set(false));
        instance.attackLeader.agent.AddOrder(orderC);

        // Defending leader: same sequence with the outcome reversed. It celebrates and waits for
        // raiders only when the defenders won, then walks to its own center and is destroyed.
        var orderD = Sylatro.Order.Create()
                                 .SetAndClear(Sylatro.Task.WarDefending);
        orderD.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                      .Set(0, false, instance.defendLeaderTile, false, false, false));
        orderD.AddAction(Sylatro.Action.Create<Sylatro.Actions.WaitForSemaphores>()
                                      .Set(finishSemaphore, Sylatro.Actions.WaitForSemaphores.State.All, false, true,
                                           instance.attackLeader, null));
        if (!instance.attackerWin)
        {
            orderD.AddAction(Sylatro.Action.Create<Sylatro.Actions.Warrior>()
                                       .Set(Sylatro.Actions.Warrior.Animation.Victory, instance.centerTile, 
                                       2, false, true));
            var defenderPath = ListPool<Point>.Instance.Borrow();
            island.FindPath(instance.attackLeaderTile, instance.attackCity.centerTile, defenderPath);
            if (defenderPath.Count > distance)
            {
                for(var i = 0; i < distance; i++)
                {
                    defenderPath.RemoveAt(defenderPath.Count - 1);
                }
            }
            var slightlyAwayLocationB = defenderPath.Count > 0 ? island.GetTile(defenderPath.Last()) : null;
            ListPool<Point>.Instance.Release(defenderPath);

            if (slightlyAwayLocationB != null)
                orderD.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                                .Set(0, false, slightlyAwayLocationB));

            orderD.AddAction(Sylatro.Action.Create<Sylatro.Actions.WaitForSemaphores>()
                                          .Set(ReturnSemaphores, Sylatro.Actions.WaitForSemaphores.State.All, true, true,
                                               instance.attackCity, () =>
                                               {
                                                   raidedCity.cProps.citySound.StopRaidAmbience();
                                               })); //"Wait Until the pillagers are back..."
        }
        orderD.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                      .Set(0, false, instance.defendCity.centerTile, instance.attackerWin, false, false));
        orderD.AddAction(Sylatro.Action.Create<Sylatro.Actions.DestroySelf>()
                .Set(false));
        instance.defendLeader.agent.AddOrder(orderD);



        // The mine and victim lists were only needed to hand out orders, so they can go back to
        // the pool once every order is queued.
        ListPool<Mine>.Instance.Release(list);
        ListPool<Follower>.Instance.Release(victims);

        HashSetPool<SimpleFollower>.Instance.Release(shieldBangers);
    }

    /// <summary>
    /// Walks to the target follower, then kills it with KilledByWar as the cause, crediting the
    /// death to the victim's home city.
    /// </summary>
    Sylatro.Order GenerateKillFollowerOrder(Follower follower, Sylatro.Task task)
    {
        var orderA = Sylatro.Order.Create()
                                 .SetAndClear(task);
        orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                      .Set(0, false, follower, true, false, false));
        orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.SimpleKillFollower>()
                                     .Set(false, follower.homeCity, follower, CauseOfDeath.KilledByWar));

        return orderA;
    }
    /// <summary>
    /// Walks to the mine, then destroys it, passing the mine's ore type to the action.
    /// </summary>
    Sylatro.Order GenerateDestroyMineOrder(Mine mine, Sylatro.Task task)
    {
        var orderA = Sylatro.Order.Create()
                                 .SetAndClear(task);
        orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.WalkToTarget>()
                                      .Set(0, false, mine, false, false, false));
        orderA.AddAction(Sylatro.Action.Create<Sylatro.Actions.DestroyMine>()
                                     .Set(true, mine, true, mine.ore.oreType));

        return orderA;
    }

    /// <summary>
    /// Win and loss are recorded only while both cities still exist, which uses Unity's
    /// destroyed-object check. Each surviving side's opinion of the other ends the war state, is
    /// forced to -10 and records AfterWar. Each city's war inclinations are also reset, and then
    /// the end sound and event fire.
    /// </summary>
    void CompleteWar(Instance instance)
    {
        if (instance.attackerWin && instance.attackCity && instance.defendCity)
        {
            instance.attackCity.WarWasWon();
            instance.defendCity.WarWasLost();
        }
        else if (!instance.attackerWin && instance.attackCity && instance.defendCity)
        {
            instance.attackCity.WarWasLost();
            instance.defendCity.WarWasWon();
        }

        CityOpinion attackOpinion = null;
        CityOpinion defendOpinion = null;
        if (instance.attackCity && instance.defendCity)
        {
            attackOpinion = instance.attackCity.cityRelations.GetOpinionByCity(instance.defendCity);
            defendOpinion = instance.defendCity.cityRelations.GetOpinionByCity(instance.attackCity);
        }

        if (attackOpinion != null)
        {
            attackOpinion.ourCity.cityRelations.ResetAllWarInclinations();
            attackOpinion.atWar = false;
            attackOpinion.OverrideOpinion(-10);
            attackOpinion.OnRecentHistoryChange(true, OpinionAffectedBy.AfterWar);
        }
        if (defendOpinion != null)
        {
            defendOpinion.ourCity.cityRelations.ResetAllWarInclinations();
            defendOpinion.atWar = false;
            defendOpinion.OverrideOpinion(-10);
            defendOpinion.OnRecentHistoryChange(true, OpinionAffectedBy.AfterWar);
        }

        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.eventWarEnded, 1);

        OnWarEnded.Invoke(instance);
    }

    /// <summary>
    /// Polls every registered war each frame. Reading IsWarOver prunes dead warriors first. A
    /// finished war adds a history event and a bulletin naming attacker, defender and winner, is
    /// completed, and is dropped from the list.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < currentWars.Count; i++)
        {
            var instance = currentWars[i];
            if (instance.IsWarOver)
            {
                HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventWar(instance));
                // Winner chosen from the flag set when Attack scripted the duels, not from which
                // roster ran out first.
                var city = instance.attackerWin ? instance.attackCity : instance.defendCity;

                BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.City,
                                                                      KeyString.FromParams(KeyString.Key("BULLETIN_MSG_WARENDED_TITLE")),
                                                                      KeyString.FromParams(KeyString.Key("BULLETIN_MSG_WARENDED_TEXT1"),
                                                                                           KeyString.Text(instance.attackCity.CityName),
                                                                                           KeyString.Key("BULLETIN_MSG_WARENDED_TEXT2"),
                                                                                           KeyString.Text(instance.defendCity.CityName),
                                                                                           KeyString.Text(". "),
                                                                                           KeyString.Text(city.CityName),
                                                                                           KeyString.Key("BULLETIN_MSG_WARENDED_TEXT3")),//<Attacker>, desieged the city of <Defender>. The city quickly <successfully attacked>. [Date]
                                                                      CommandmentManager.instance.GetVerbSprite(Verb.War),
                                                                      BulletinBoard.instance.wordSpriteSize,
                                                                      instance.centerTile.SnapTo,
                                                                      GlobalSFXStore.StoreUI.notificationPositive,
                                                                      BulletinMessage.MsgType.NotImportant));
                CompleteWar(instance);
                // Stepping the index back keeps the next war, which slides into this slot, from
                // being skipped this frame.
                currentWars.RemoveAt(i--);
                
            }
        }
    }

    /// <summary>
    /// Ratio of the city's power with warrior count to the maximum possible. For example, 1200
    /// against a maximum of 12000 gives 0.1.
    /// </summary>
    public static float GetWarStrength(City city)
    {
        return CalculateMilitaryPower(city, true) / GetMaximumMilitaryPower(true);
    }

    public static float GetWarStrengthBonusFood(City city)
    {
        return city.cProps.storage.GetCityResourcePercentage(Resource.Food);
    }

    public static float GetWarStrengthBonusMetal(City city)
    {
        return city.cProps.storage.GetCityResourcePercentage(Resource.Metal);
    }

    /// <summary>
    /// Warfare level divided by 5, so level 3 gives 0.6 and level 5 gives 1.0.
    /// </summary>
    public static float GetWarStrengthBonusExpertise(City city)
    {
        return city.cProps.expertise.GetLevel(ExpertiseType.Warfare) / 5f;
    }
}
