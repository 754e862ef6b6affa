/*
 * Turns a follower's ranked task queue into orders on its agent, each a chain of actions, usually
 * a walk and then the work. AddOrders passes each task to AddOrderForTask, which dispatches by
 * task kind to a builder. A builder finds its target through GetBestTarget, or through
 * GetPathWithin for a fixed tile, builds the order with CreateOrder and queues it with
 * TryAddOrder. The tile a builder returns becomes the start tile for the next task's pathing, and
 * stamina is read again from the agent before each task. Reserving work time, taking hut tiles and
 * raising participant counts happen only after the agent has accepted the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sylatro.Actions;
using Smooth.Collections;
using Smooth.Pools;
using TwitchUnity;
using UnityEngine;

namespace Sylatro
{
    static class OrderBuilder
    {
        /// <summary>
        /// Queues the order in which the follower picks its next tasks. With alsoWalkHome, the
        /// default and the way AddOrders calls it, two orders are queued: a walk to the home hut
        /// and then a rest-and-decide inside it. Without it, a follower standing on its hut's
        /// centre tile enters, rests, decides and leaves, and a follower anywhere else waits and
        /// decides where it stands.
        /// </summary>
        public static void AddDecideOrderToFollowerAgent(Follower follower, bool alsoWalkHome = true)
        {
            var agent = follower.agent;
            if (alsoWalkHome)
            {
                // The walk home is typed GoingHome right after a Move order and Rest otherwise;
                // both carry the Tired reason and keep the current model.
                var walkHomeOrder = FollowerOrder.Create().SetAndClear(
                    agent.GetLastMainActionType() == Task.Move ? Task.GoingHome : Task.Rest,
                    null,
                    null,
                    FollowerModel.Keep,
                    FollowerOrder.Reason.Tired,
                    Need.Unassigned);
                // The walk targets the home hut with a path length of 0, as no path is searched
                // for it here.
                walkHomeOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, follower.homeHut, false, false, false));

                // The walk home is queued through the no-stamina-cost call, unlike the task
                // orders, so it does not depend on the stamina those orders have left.
                agent.AddOrderNoStaminaCost(walkHomeOrder);

                // An esteem need past its frustration threshold tags the decide order with
                // Need.Esteem; otherwise the order carries no need.
                bool esteemFrustrated = follower.homeCity.Needs.esteem.FrustratedThresholdReached;
                var decideOrder = FollowerOrder.Create().SetAndClear(
                    Task.Rest,
                    null,
                    null,
                    FollowerModel.Keep,
                    FollowerOrder.Reason.Tired,
                    esteemFrustrated ? Need.Esteem : Need.Unassigned);
                // Enter, rest, decide, exit: the exit is the last action, so the follower leaves
                // the hut only after FollowerDecide has run.
                decideOrder.AddAction(Action.Create<SwitchHut>().Set(false, SwitchHut.Mode.Enter));
                decideOrder.AddAction(Action.Create<Rest>().Set(follower, false));
                decideOrder.AddAction(Action.Create<FollowerDecide>());
                decideOrder.AddAction(Action.Create<SwitchHut>().Set(true, SwitchHut.Mode.Exit));

                agent.AddOrder(decideOrder);
            }
            else
            {
                // Compares tile references, so only a follower standing on the very tile at its
                // hut's centre rests in the hut before deciding.
                bool decideIsInSameHut = follower.centerTile == follower.homeHut.centerTile;

                if (decideIsInSameHut)
                {
                    // This branch reads EsteemFrustration.FrustrationAllowed, whereas the
                    // walk-home branch reads the esteem need's frustration threshold.
                    bool frustrationAllowed = follower.homeCity.EsteemFrustration.FrustrationAllowed;
                    var order = FollowerOrder.Create().SetAndClear(
                        Task.Decide,
                        null,
                        null,
                        FollowerModel.Keep,
                        FollowerOrder.Reason.LackPriorities,
                        frustrationAllowed ? Need.Esteem : Need.Unassigned);
                    order.AddAction(Action.Create<SwitchHut>().Set(false, SwitchHut.Mode.Enter));
                    order.AddAction(Action.Create<Rest>().Set(follower, false));
                    order.AddAction(Action.Create<FollowerDecide>());
                    order.AddAction(Action.Create<SwitchHut>().Set(true, SwitchHut.Mode.Exit));
                    agent.AddOrder(order);
                }
                else
                {
                    var order = FollowerOrder.Create().SetAndClear(
                        Task.Decide,
                        null,
                        null,
                        FollowerModel.Keep,
                        FollowerOrder.Reason.Default,
                        Need.Unassigned);
                    // Away from its hut the follower only waits before deciding, and no hut is
                    // entered or left.
                    order.AddAction(Action.Create<Wait>().Set(false, 1, false, null));
                    order.AddAction(Action.Create<FollowerDecide>());
                    agent.AddOrder(order);
                }
            }
        }

        /// <summary>
        /// Turns the queue's tasks, highest priority first and vetoed ones left out, into orders on
        /// the agent. Each task gives at most one order; a task whose target can't be found or
        /// whose order costs more stamina than is left is skipped and the next one is tried. Every
        /// order starts where the one before it ends, and the stamina left shrinks with each order
        /// queued. When any order was queued the follower then walks home to rest and decide again;
        /// with none the agent falls back to its own rest and decide. Returns the number of task
        /// orders queued.
        /// </summary>
        public static int AddOrders(TaskQueue queue, FollowerAgent agent, Follower follower)
        {
            // The list is sorted once up front; the loop below does not reorder it as stamina
            // shrinks.
            List<PotentialTask> tasks = queue.GetSortedList();
            // Planning starts at the follower's current tile. Each queued order moves it to where
            // that order ends; for example, after a farm order the next task is pathed from that
            // farm's centre tile.
            Tile lastTile = follower.centerTile;
            int ordersAdded = 0;

            for (int i = 0, count = tasks.Count; i < count; i++)
            {
                PotentialTask task = tasks[i];
                // Stamina and time units are the same measure here: GetBestTarget compares the
                // stamina a path costs with the time units available.
                int timeUnitsAvailable = Mathf.FloorToInt(agent.StaminaAvailable);

                // A null end tile means the task gave no order: no target, no path in range,
                // stamina short, or a task with no builder. The loop moves on, and lastTile stays
                // where it was.
                Tile endTile = AddOrderForTask(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                if (endTile == null)
                    continue;

                lastTile = endTile;
                ++ordersAdded;

                // A follower that moves home ends its planning there; its next decide starts from
                // the new home.
                if (task.task == Task.Move || task.task == Task.MoveIsland)
                    break;
            }

            // The walk home and decide order is appended only when at least one task order went
            // in.
            if (ordersAdded > 0)
            {
                AddDecideOrderToFollowerAgent(follower);
            }

            return ordersAdded;
        }

        /// <summary>
        /// A candidate target with its score. priority starts at 0 and collects a distance penalty,
        /// a work-time bonus and commandment priorities. path and pathCost stay empty until the
        /// candidate is pathed, so a default instance, whose path is null, stands for no target
        /// found.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("{item} ({priority})")]
        struct PotentialTarget<T>
        {
            public T item;
            public List<Point> path;
            public int pathCost;
            public float priority;

            /// <summary>
            /// Compares b with a, so List.Sort puts the highest priority first; for example,
            /// priorities 2, 5 and -1 sort as 5, 2, -1.
            /// </summary>
            public static int PrioSort(PotentialTarget<T> a, PotentialTarget<T> b)
            {
                return b.priority.CompareTo(a.priority);
            }

            public static Comparison<PotentialTarget<T>> prioSort = PrioSort;
        }

        /// <summary>
        /// Maps a mine, build-mine or destroy-mine task to its ore type and word. Any other task
        /// gives NoOre, Word.Death and false. The callers here use only oreType.
        /// </summary>
        static bool GetOreTypeAndOreWordFromPotentialAction(Task potentialAction, out Word oreWord, out OreType oreType)
        {
            switch (potentialAction)
            {
                case Task.MineMetal:
                case Task.BuildMetalMine:
                case Task.DestroyMetalMine:
                    oreWord = Word.Metals;
                    oreType = OreType.Metal;
                    return true;
                case Task.MineGem:
                case Task.BuildGemMine:
                case Task.DestroyGemMine:
                    oreWord = Word.Gems;
                    oreType = OreType.Gem;
                    return true;
                case Task.MineGold:
                case Task.BuildGoldMine:
                case Task.DestroyGoldMine:
                    oreWord = Word.Gold;
                    oreType = OreType.Gold;
                    return true;
                case Task.MineObsidian:
                case Task.BuildObsidianMine:
                case Task.DestroyObsidianMine:
                    oreWord = Word.Obsidian;
                    oreType = OreType.Obsidian;
                    return true;
                default:
                    oreWord = Word.Death;
                    oreType = OreType.NoOre;
                    return false;
            }
        }

        /// <summary>
        /// Scores every candidate in set and returns the best one that can be reached. The first
        /// pass drops nulls, ignore, items failing isValidTarget, the follower itself, claimed and
        /// dangerous items, and workables with too little work time. Each survivor gets a priority
        /// from distance, available work time and commandment priorities. After sorting, the second
        /// pass paths candidates from lastTile in priority order. It returns the first candidate
        /// with a non-empty path whose cost fits timeUnitsAvailable. A default result, with path
        /// null, means none qualified.
        /// </summary>
        static PotentialTarget<T> GetBestTarget<T>(
            Follower follower,
            Tile lastTile,
            int timeUnitsAvailable,
            TaskQueue queue,
            PotentialTask task,
            ICollection<T> set,
            T ignore = default(T),
            Predicate<T> isValidTarget = null) where T : ITarget
        {
            // A null or empty set gives the default result before any pooled list is borrowed.
            if (set == null || set.Count == 0)
            {
                return new PotentialTarget<T>();
            }

            // Borrowed from the pool; both return paths below release it, whether a target was
            // found or not.
            var potentialTargets = ListPool<PotentialTarget<T>>.Instance.Borrow();
            potentialTargets.Reserve(set.Count);

            foreach (var item in set)
            {
                // skip items that are to be ignored, are invalid, claimed or dangerous
                if (item == null
                    || item.Equals(ignore)
                    || isValidTarget != null && !isValidTarget(item))
                    continue;

                // Casting through object lets a generic T be compared with the follower, so a
                // follower is never its own target. For an item that is not a follower the cast
                // gives null, which never equals the follower.
                if ((object)item as Follower == follower)
                    continue;

                var claimable = (IClaimable)item;
                if (claimable != null && claimable.isClaimed)
                    continue;

                var dangerous = item as IDangerous;
                if (dangerous != null && dangerous.IsDangerous)
                    continue;

                var potentialTarget = new PotentialTarget<T>
                {
                    item = item
                };

                // The tile distance is halved before it is priced. For example, a distance of 9
                // becomes 4 by integer division; GetCostForDistance turns that into time units,
                // and a tenth of those is taken off the priority.
                int distance = TileHelpers.Distance(lastTile, item.centerTile) / 2;
                int timeUnitsDistance = TimeUnitCosts.GetCostForDistance(distance);
                potentialTarget.priority -= timeUnitsDistance / 10f;

                IWorkable workable = item as IWorkable;
                if (workable != null)
                {
                    // A workable target must offer at least the follower's minimum work time. Each
                    // unit of work time it offers adds 0.1 to the priority; for example, 30 units
                    // add 3.
                    int minWorkTimeFollower = Values.follower.minWorkTime;
                    int avWorkTimeTarget = workable.availableWorkTime;
                    if (avWorkTimeTarget < minWorkTimeFollower ||
                        potentialTarget.pathCost + minWorkTimeFollower > timeUnitsAvailable)
                    {
                        continue;
                    }

                    potentialTarget.priority += avWorkTimeTarget / 10f;
                }

                float itemPriority = 0f;

                // With skipTargetPriority set, commandment target priorities play no part, and
                // itemPriority stays 0.
                if (!task.skipTargetPriority)
                {
                    var wordApplicable = item as IWordApplicable;
                    if (wordApplicable != null)
                    {
                        // Word-applicable items and other items are priced by different
                        // interpreter calls. Each is asked twice, once with the task's own target
                        // priorities and once with the queue-wide ones, and the two results are
                        // added.
                        itemPriority += CommandmentInterpreter.GetWordApplicablePriority(follower, wordApplicable, task.targetPriorities);
                        itemPriority += CommandmentInterpreter.GetWordApplicablePriority(follower, wordApplicable, queue.targetPriorities);
                    }
                    else
                    {
                        itemPriority += CommandmentInterpreter.GetItemPriority(follower, item, task.targetPriorities);
                        itemPriority += CommandmentInterpreter.GetItemPriority(follower, item, queue.targetPriorities);
                    }

                    potentialTarget.priority += itemPriority;
                }

                // A task that requires targets keeps only items whose commandment priority is
                // above zero. Such a task with skipTargetPriority set therefore keeps no candidate
                // at all. Other tasks keep every item that passed the filters.
                if (!task.requiresTargets || itemPriority > 0)
                {
                    potentialTargets.Add(potentialTarget);
                }
            }

            // Highest priority first, so the first reachable candidate below wins, even over one
            // further down with a cheaper path.
            potentialTargets.Sort(PotentialTarget<T>.prioSort);

            int targetCount = potentialTargets.Count;
            for (int index = 0; index < targetCount; ++index)
            {
                // t is a copy of the struct in the list; the path and cost set below live on this
                // copy, and this copy is what is returned.
                var t = potentialTargets[index];

                // calculate the path cost
                t.path = new List<Point>();
                // FindPath runs on the follower's island and fills t.path; an empty path means the
                // item can't be reached from lastTile.
                follower.island.FindPath(lastTile, t.item.centerTile, t.path, false);
                if (t.path.Count == 0)
                {
                    continue;
                }

                // The cost is the path's time-unit cost times the negated per-tile stamina change,
                // rounded. For example, a path costing 10 with a per-tile change of -0.5 costs 5,
                // so it fits only when at least 5 units are available.
                t.pathCost = Mathf.RoundToInt(TimeUnitCosts.GetCostForPath(t.path) * -Values.follower.staminaModificationPerWalkedTile);
                if (t.pathCost > timeUnitsAvailable)
                {
                    continue;
                }

                ListPool<PotentialTarget<T>>.Instance.Release(potentialTargets);
                return t;
            }

            ListPool<PotentialTarget<T>>.Instance.Release(potentialTargets);
            return new PotentialTarget<T>();
        }

        /// <summary>
        /// Builds and queues the order for one task. Returns the tile where the order leaves the
        /// follower, or null when no order was queued. Trading, alliances, wars, eating and fasting
        /// are settled by the cities, not by a follower's order, so those tasks give none.
        /// </summary>
        static Tile AddOrderForTask(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // Every builder gets the same queue, task, agent, follower, start tile and stamina
            // budget, except that MoveIsland gets no budget, and DoNothing gets neither follower
            // nor budget.
            switch (task.task)
            {
                case Task.Farm:
                    return AddFarmOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.BuildFarm:
                    return AddBuildFarmOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.DestroyFarm:
                    return AddDestroyFarmOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.MineMetal:
                case Task.MineGem:
                case Task.MineGold:
                case Task.MineObsidian:
                    return AddMineOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.BuildMetalMine:
                case Task.BuildGemMine:
                case Task.BuildGoldMine:
                case Task.BuildObsidianMine:
                    return AddBuildMineOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.DestroyMetalMine:
                case Task.DestroyGemMine:
                case Task.DestroyGoldMine:
                case Task.DestroyObsidianMine:
                    return AddDestroyMineOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.PickBerries:
                    return AddPickBerriesOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.PlantBerries:
                    return AddPlantBerriesOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.DestroyBerries:
                    return AddDestroyBerriesOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.FishAtSea:
                    return AddFishAtSeaOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.FeedFish:
                    return AddFeedFishOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.DestroyFish:
                    return AddDestroyFishOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.HuntFriendly:
                case Task.HuntDangerous:
                    return AddHuntOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.DestroyAnimals:
                    return AddDestroyAnimalOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.FeedFriendly:
                case Task.FeedDangerous:
                    return AddFeedAnimalOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.ScareOffAnimals:
                    return AddScareAnimalOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.KillFollower:
                case Task.EatFollower:
                    return AddFollowerVictimOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.Reproduce:
                    return AddReproduceOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.Socialise:
                    return AddSocialiseOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.Move:
                    return AddMoveOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.MoveIsland:
                    return AddMoveIslandOrder(queue, task, agent, follower, lastTile);
                case Task.BuildMonument:
                    return AddBuildMonumentOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.BuildExpertise:
                    return AddBuildExpertiseOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.BuildHut:
                    return AddBuildHutOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.Terraform:
                    return AddTerraformOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.Praise:
                    return AddPraiseOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable);
                case Task.DoNothing:
                    return AddDoNothingOrder(queue, task, agent, lastTile);
                // Tasks without a case here give null, and AddOrders moves on to the next task.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every task order carries the task, the commandments behind it (which make its reason
        /// Commandment), its strongest reason and, for a frustrated reason, the need that is
        /// frustrated.
        /// </summary>
        static FollowerOrder CreateOrder(TaskQueue queue, PotentialTask task, IClaimable claim, FollowerModel model)
        {
            var reason = GetReason(task);
            // claim may be null. The builders below pass the target itself, a MultiClaimable, or
            // null; null is passed for shared work on farms, mines and fish schools, which reserve
            // work time instead.
            return FollowerOrder.Create().SetAndClear(
                task.task,
                claim,
                queue.GetCommandments(task),
                model,
                reason,
                GetFrustrationNeed(reason));
        }

        /// <summary>
        /// GetHighestReason gives Count when no reason has a positive weight; that counts as
        /// Default.
        /// </summary>
        static FollowerOrder.Reason GetReason(PotentialTask task)
        {
            var reason = task.GetHighestReason();
            return reason == FollowerOrder.Reason.Count ? FollowerOrder.Reason.Default : reason;
        }

        /// <summary>
        /// Maps a frustrated reason to the order's need; the esteem need is set only by the decide
        /// orders above.
        /// </summary>
        static Need GetFrustrationNeed(FollowerOrder.Reason reason)
        {
            switch (reason)
            {
                case FollowerOrder.Reason.SafetyFrustrated:
                    return Need.Safety;
                case FollowerOrder.Reason.AbundanceFrustrated:
                    return Need.Surplus;
                default:
                    return Need.Unassigned;
            }
        }

        /// <summary>
        /// Queues the order if the agent's stamina still covers its cost; otherwise the order is
        /// destroyed and false returned. Work time, hut tiles and counters are only taken once this
        /// has succeeded.
        /// </summary>
        static bool TryAddOrder(FollowerAgent agent, FollowerOrder order)
        {
            if (agent.AddOrder(order))
                return true;

            // The rejected order is destroyed here, so callers must not use it afterwards and must
            // undo anything they took for it.
            order.Destroy();
            return false;
        }

        /// <summary>
        /// Paths to one given tile the way GetBestTarget paths its items; null when there is no
        /// path or it costs more than timeUnitsAvailable.
        /// </summary>
        static List<Point> GetPathWithin(Follower follower, Tile lastTile, Tile targetTile, int timeUnitsAvailable)
        {
            // A missing target tile, or one on another island than lastTile, gives null before any
            // pathing is tried.
            if (targetTile == null || targetTile.island != lastTile.island)
                return null;

            var path = new List<Point>();
            follower.island.FindPath(lastTile, targetTile, path, false);
            if (path.Count == 0)
                return null;

            // Uses the same cost formula as GetBestTarget. For example, a path costing 12 with a
            // per-tile change of -0.5 costs 6, so with 5 units available this gives null.
            int pathCost = Mathf.RoundToInt(TimeUnitCosts.GetCostForPath(path) * -Values.follower.staminaModificationPerWalkedTile);
            return pathCost > timeUnitsAvailable ? null : path;
        }

        /// <summary>
        /// The resource a building project is paid with next: the first one still owed that the
        /// city has in store, gems, gold and obsidian before metal; Undefined when none.
        /// </summary>
        static Resource GetResourceToBuildWith(BuildingProject project, CityStorage storage)
        {
            // Walks buildResources in order and needs a whole unit in store. For example, a
            // project owing gold and metal, with both in store, is paid with gold first.
            for (int i = 0; i < buildResources.Length; i++)
            {
                Resource resource = buildResources[i];
                if (project.GetDebtByResource(resource) > 0 && storage.GetResourceAmount(resource) >= 1f)
                    return resource;
            }
            return Resource.Undefined;
        }

        /// <summary>
        /// The order matters, since GetResourceToBuildWith takes the first match.
        /// </summary>
        static readonly Resource[] buildResources = { Resource.Gems, Resource.Gold, Resource.Obsidian, Resource.Metal };

        #region resource orders

        static Tile AddFarmOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // Searches the farms of the home city's influence that Farm.isValidStartTarget
            // accepts. Farms are workable, so GetBestTarget also drops any farm offering less than
            // the minimum work time.
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.farms, null, Actions.Farm.isValidStartTarget);
            if (target.path == null)
                return null;

            // Kept in a local so that its TimeUnitsRequired can be reserved on the farm once the
            // order is accepted.
            var farmAction = Action.Create<Actions.Farm>().Set(true, target.item);
            var order = CreateOrder(queue, task, null, FollowerModel.Farmer);
            // The walk action gets the path's point count rather than the path itself.
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(farmAction);
            if (!TryAddOrder(agent, order))
                return null;

            // The farm hands the time back when the action ends early or fails to start.
            target.item.ReserveWorkTime(farmAction.TimeUnitsRequired);
            // Farming ends on the farm's centre tile, where the next task starts pathing.
            return target.item.centerTile;
        }

        static Tile AddBuildFarmOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // The same validity check places expertise buildings further down.
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.tiles, null, BuildFarm.isValidTargetWithExtras);
            if (target.path == null)
                return null;

            Tile tile = target.item;
            var neighborTiles = new List<Tile>();
            // Fills neighborTiles with the close neighbours of the chosen tile.
            tile.island.GetCloseNeighbors(neighborTiles, tile.x, tile.y);

            // The farm covers its neighbours too, so they are claimed with it.
            var claim = new MultiClaimable(neighborTiles.Count + 1);
            claim.Add(tile);
            claim.Add(neighborTiles);

            var order = CreateOrder(queue, task, claim, FollowerModel.Builder);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, tile));
            // The metal cost is fixed now, at planning time, and the neighbours go to the action
            // too.
            order.AddAction(Action.Create<BuildFarm>().Set(true, tile, neighborTiles, BuildFarm.GetMetalCost(follower)));
            // The tile itself is returned, since here the target is a tile rather than an item
            // with a centre tile.
            return TryAddOrder(agent, order) ? tile : null;
        }

        static Tile AddDestroyFarmOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.farms, null, DestroyFarm.isValidTarget);
            if (target.path == null)
                return null;

            // The farm is passed as the claim; GetBestTarget skips claimed items.
            var order = CreateOrder(queue, task, target.item, FollowerModel.Warrior);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(Action.Create<DestroyFarm>().Set(true, target.item, false));
            return TryAddOrder(agent, order) ? target.item.centerTile : null;
        }

        static Tile AddMineOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            Word oreWord;
            OreType oreType;
            // Picks the ore list to search; for example, MineGold looks only through the gold
            // mines of the city's influence.
            GetOreTypeAndOreWordFromPotentialAction(task.task, out oreWord, out oreType);

            // Mines under extreme overgrowth are left alone until jungle mining is unlocked.
            var isValidTarget = TechTree.Bonuses.AllowedJungleMining() ? Actions.Mine.isValidStartTarget : Actions.Mine.isValidStartTargetWithOvergrowth;
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.GetMineListByType(oreType), null, isValidTarget);
            if (target.path == null)
                return null;

            // An AbundanceFrustrated reason goes to the mine action as a flag; CreateOrder sets
            // the order's need to Surplus from the same reason.
            bool frustrated = GetReason(task) == FollowerOrder.Reason.AbundanceFrustrated;
            var mineAction = Action.Create<Actions.Mine>().Set(true, target.item, target.item.ore, frustrated);
            var order = CreateOrder(queue, task, null, FollowerModel.Miner);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(mineAction);
            if (!TryAddOrder(agent, order))
                return null;

            target.item.ReserveWorkTime(mineAction.TimeUnitsRequired);
            return target.item.centerTile;
        }

        static Tile AddBuildMineOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            Word oreWord;
            OreType oreType;
            GetOreTypeAndOreWordFromPotentialAction(task.task, out oreWord, out oreType);

            var isValidTarget = TechTree.Bonuses.AllowedJungleMining() ? BuildMine.isValidTarget : BuildMine.isValidTargetWithOvergrowth;
            // The targets are ore deposits of the type rather than mines, and the chosen deposit
            // is the order's claim.
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.GetOreListByType(oreType), null, isValidTarget);
            if (target.path == null)
                return null;

            bool frustrated = GetReason(task) == FollowerOrder.Reason.AbundanceFrustrated;
            var order = CreateOrder(queue, task, target.item, FollowerModel.Builder);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(Action.Create<BuildMine>().Set(true, target.item, BuildMine.GetMetalCost(follower), oreType, frustrated));
            return TryAddOrder(agent, order) ? target.item.centerTile : null;
        }

        static Tile AddDestroyMineOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            Word oreWord;
            OreType oreType;
            GetOreTypeAndOreWordFromPotentialAction(task.task, out oreWord, out oreType);

            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.GetMineListByType(oreType), null, DestroyMine.isValidTarget);
            if (target.path == null)
                return null;

            var order = CreateOrder(queue, task, target.item, FollowerModel.Warrior);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(Action.Create<DestroyMine>().Set(true, target.item, false, oreType));
            return TryAddOrder(agent, order) ? target.item.centerTile : null;
        }

        static Tile AddPickBerriesOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // Only ripe bushes within range of the follower's hut, the range BerryBushValues uses.
            Tile hutTile = follower.homeHut.centerTile;
            // hutTile is captured once, so every bush is measured against the hut as it stands
            // now. The range check is strict; for example, with a range of 6, a bush exactly 6
            // tiles away is left out.
            Predicate<BerryBush> isValidTarget = bush => bush.centerTile.island == hutTile.island
                && !bush.IsWithered
                && bush.Food > 0
                && TileHelpers.Distance(bush.centerTile, hutTile) < Values.berries.maxRangeFromBush;
            // Bushes come from the whole map rather than the city's influence; the island check in
            // the predicate narrows them.
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, Map.current.berryBushes, null, isValidTarget);
            if (target.path == null)
                return null;

            // The bush is the claim, so GetBestTarget skips it for other pickers while it is
            // claimed.
            var order = CreateOrder(queue, task, target.item, FollowerModel.Farmer);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(Action.Create<PickBerries>().Set(true, target.item));
            return TryAddOrder(agent, order) ? target.item.centerTile : null;
        }

        static Tile AddPlantBerriesOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            var berryValues = Values.berries;
            // Planting is paid with the follower's own food.
            if (follower.food < berryValues.foodCostToPlant)
                return null;

            // A new bush goes on free buildable ground in the city's influence, away from the city
            // centre and from every bush already standing.
            Tile cityCenter = follower.homeCity.centerTile;
            // bushes is read inside the predicate for every candidate tile, so the cost of the
            // search grows with the number of tiles times the number of bushes.
            var bushes = Map.current.berryBushes;
            Predicate<Tile> isValidTarget = tile =>
            {
                // Tiles that are not buildable, that hold ore, or that lie too close to the city
                // centre by RealDistance are rejected first.
                if (!tile.IsBuildable() || tile.HasOre() || tile.RealDistance(cityCenter) < berryValues.minDistanceFromCityCenter)
                    return false;
                for (int i = 0; i < bushes.Count; i++)
                {
                    // Only bushes on the same island count, and a tile closer than
                    // distanceBetweenClusters to any of them is rejected.
                    if (bushes[i].centerTile.island == tile.island && bushes[i].centerTile.RealDistance(tile) < berryValues.distanceBetweenClusters)
                        return false;
                }
                return true;
            };
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.tiles, null, isValidTarget);
            if (target.path == null)
                return null;

            var order = CreateOrder(queue, task, target.item, FollowerModel.Farmer);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(Action.Create<PlantBerries>().Set(true, target.item));
            // The tile itself is returned, since the bush is planted on it.
            return TryAddOrder(agent, order) ? target.item : null;
        }

        static Tile AddDestroyBerriesOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            Island island = follower.island;
            // Any unwithered bush on the follower's island qualifies, inside or outside the city's
            // influence.
            Predicate<BerryBush> isValidTarget = bush => bush.centerTile.island == island && !bush.IsWithered;
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, Map.current.berryBushes, null, isValidTarget);
            if (target.path == null)
                return null;

            var order = CreateOrder(queue, task, target.item, FollowerModel.Warrior);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(Action.Create<DestroyBerries>().Set(true, target.item));
            return TryAddOrder(agent, order) ? target.item.centerTile : null;
        }

        #endregion

        #region fish orders

        static Tile AddFishAtSeaOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // An island without a fish manager offers no schools, so no order is made.
            IslandFishManager fishManager = follower.island.fishManager;
            if (fishManager == null)
                return null;

            // A school must have work time left as well as pass FishAtSea's start check.
            Predicate<FishSchool> isValidTarget = school => Actions.FishAtSea.IsValidStartTarget(school) && school.availableWorkTime > 0;
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, fishManager.fishSchools, null, isValidTarget);
            if (target.path == null)
                return null;

            // The metal cost depends on the city's metals per follower at planning time.
            float metalCost = Actions.FishAtSea.GetMetalCost(follower, follower.homeCity.cProps.storage.GetMetalsPerFollower());
            var fishAction = Action.Create<Actions.FishAtSea>().Set(true, target.item, metalCost);
            var order = CreateOrder(queue, task, null, FollowerModel.SpearFisher);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(fishAction);
            if (!TryAddOrder(agent, order))
                return null;

            // The catch is reserved by time; the school gets back what is not used.
            target.item.ReserveWorkTime(fishAction.TimeUnitsRequired);
            return target.item.centerTile;
        }

        static Tile AddFeedFishOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            IslandFishManager fishManager = follower.island.fishManager;
            if (fishManager == null)
                return null;

            // Schools already replenishing at their maximum gain nothing from feeding.
            Predicate<FishSchool> isValidTarget = school => Actions.FeedFish.IsValidStartTarget(school) && school.GetUpdateCountToMaxReplenish > 0;
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, fishManager.fishSchools, null, isValidTarget);
            if (target.path == null)
                return null;

            // The feeding amount is the school's update count to maximum replenishment, which the
            // filter above keeps positive. For example, a school 4 updates short gets a planned
            // change of 4.
            float plannedChange = target.item.GetUpdateCountToMaxReplenish;
            var feedAction = Action.Create<Actions.FeedFish>().Set(true, plannedChange, target.item);
            var order = CreateOrder(queue, task, null, FollowerModel.FishFeeder);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(feedAction);
            if (!TryAddOrder(agent, order))
                return null;

            // The school is kept from fishers while it is fed; FeedFish returns the time it leaves.
            target.item.ReserveWorkTime(feedAction.TimeUnitsRequired);
            return target.item.centerTile;
        }

        static Tile AddDestroyFishOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            IslandFishManager fishManager = follower.island.fishManager;
            if (fishManager == null)
                return null;

            Predicate<FishSchool> isValidTarget = school => DestroyFish.IsValidStartTarget(school) && school.availableWorkTime > 0;
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, fishManager.fishSchools, null, isValidTarget);
            if (target.path == null)
                return null;

            // One package batch goes per time unit, so the whole action reserves that many.
            var destroyAction = Action.Create<DestroyFish>();
            // Capped by the school's work time. For example, 5 time units at 3 packages per update
            // reserve 15, or 10 if the school has only 10 left.
            int reservedDestruction = Mathf.Min(target.item.availableWorkTime, destroyAction.TimeUnitsRequired * IslandFishManager.values.packagesDestroyedPerUpdate);
            destroyAction.Set(true, reservedDestruction, target.item);
            var order = CreateOrder(queue, task, null, FollowerModel.SpearFisher);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(destroyAction);
            if (!TryAddOrder(agent, order))
                return null;

            // The reserved amount, not the action's time units, is taken from the school.
            target.item.ReserveWorkTime(reservedDestruction);
            return target.item.centerTile;
        }

        #endregion

        #region animal orders

        /// <summary>
        /// Picks the best animal among the friendly and/or dangerous animals in the city's
        /// influence.
        /// </summary>
        static PotentialTarget<Animal> GetBestAnimal(Follower follower, Tile lastTile, int timeUnitsAvailable, TaskQueue queue, PotentialTask task, bool friendly, bool dangerous, Predicate<Animal> isValidTarget)
        {
            // Both lists come from the home city's influence; with both flags set, every animal in
            // it is searched.
            var influence = follower.homeCity.influence;
            // Pooled and released right after the search; the result holds the chosen animal, not
            // the list.
            var animals = ListPool<Animal>.Instance.Borrow();
            if (friendly)
                animals.AddRange(influence.friendlyAnimals);
            if (dangerous)
                animals.AddRange(influence.dangerousAnimals);

            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, animals, null, isValidTarget);
            ListPool<Animal>.Instance.Release(animals);
            return target;
        }

        /// <summary>
        /// Whether the follower wins against the animal: a harmless animal must fail to flee, a
        /// dangerous one must fail to win the fight.
        /// </summary>
        static bool GetAttackSuccess(Follower follower, Animal animal)
        {
            return animal.animalType.IsHarmless() ? !animal.GetFleeSuccessVsFollower(follower) : !animal.GetFightSuccessVsFollower(follower);
        }

        static Tile AddHuntOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // HuntFriendly searches only friendly animals, and HuntDangerous only dangerous ones.
            bool friendly = task.task == Task.HuntFriendly;
            List<CommandmentFoundation> affectedBy = queue.GetCommandments(task);
            // No hunt that would only overfill the city's food store.
            Predicate<Animal> isValidTarget = animal => animal && animal.alive && FollowerHunt.IsHuntingAllowed(follower, animal.animalType, affectedBy);
            var target = GetBestAnimal(follower, lastTile, timeUnitsAvailable, queue, task, friendly, !friendly, isValidTarget);
            if (target.path == null)
                return null;

            Animal animal = target.item;
            // The outcome is decided now, at planning time, and the same value goes to both the
            // fight and the hunt actions.
            bool success = GetAttackSuccess(follower, animal);
            float metalCost = FollowerHunt.GetMetalCost(follower, follower.homeCity.cProps.storage.GetMetalsPerFollower());
            var order = CreateOrder(queue, task, animal, FollowerModel.Hunter);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, animal, true));
            order.AddAction(Action.Create<FollowerFightAnimal>().Set(true, success, animal));
            order.AddAction(Action.Create<FollowerHunt>().Set(true, animal, success, metalCost));
            if (!TryAddOrder(agent, order))
                return null;

            // FollowerHunt drops the thought when the hunt begins.
            if (!friendly)
            {
                follower.thoughtCollection.TriggerThought(ThoughtTrigger.HuntDangerousReckless);
            }
            return animal.centerTile;
        }

        static Tile AddDestroyAnimalOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            Predicate<Animal> isValidTarget = animal => animal && animal.alive;
            var target = GetBestAnimal(follower, lastTile, timeUnitsAvailable, queue, task, true, true, isValidTarget);
            if (target.path == null)
                return null;

            Animal animal = target.item;
            bool success = GetAttackSuccess(follower, animal);
            var order = CreateOrder(queue, task, animal, FollowerModel.Warrior);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, animal, true));
            order.AddAction(Action.Create<FollowerFightAnimal>().Set(true, success, animal));
            // A lost fight leaves the animal alive.
            if (success)
            {
                order.AddAction(Action.Create<FollowerKillAnimal>().Set(true, animal));
            }
            return TryAddOrder(agent, order) ? animal.centerTile : null;
        }

        static Tile AddFeedAnimalOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // Below the satisfied food level the follower has nothing to spare.
            float foodCost = FeedAnimal.GetFoodCost(follower, follower.food);
            // A food cost of zero or less stops here, before any animal is searched.
            if (foodCost <= 0f)
                return null;

            bool friendly = task.task == Task.FeedFriendly;
            Predicate<Animal> isValidTarget = animal => animal && animal.alive;
            var target = GetBestAnimal(follower, lastTile, timeUnitsAvailable, queue, task, friendly, !friendly, isValidTarget);
            if (target.path == null)
                return null;

            var order = CreateOrder(queue, task, target.item, FollowerModel.Farmer);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            // The task goes to FeedAnimal as well, since one action serves both FeedFriendly and
            // FeedDangerous.
            order.AddAction(Action.Create<FeedAnimal>().Set(true, target.item, foodCost, task.task));
            return TryAddOrder(agent, order) ? target.item.centerTile : null;
        }

        static Tile AddScareAnimalOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // Only animals whose habitat reaches the city and is not already scared off.
            Predicate<Animal> isValidTarget = animal => animal && animal.alive
                && animal.habitat != null
                && !animal.habitat.IsScaredByFollowers
                && ScareAnimal.AnimalHabitatInRange(animal, follower);
            var target = GetBestAnimal(follower, lastTile, timeUnitsAvailable, queue, task, true, true, isValidTarget);
            if (target.path == null)
                return null;

            Animal animal = target.item;
            var order = CreateOrder(queue, task, animal, FollowerModel.Hunter);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, animal));
            order.AddAction(Action.Create<ScareAnimal>().Set(true, 0, animal, 0, animal.GetScaredByFollower()));
            return TryAddOrder(agent, order) ? animal.centerTile : null;
        }

        #endregion

        #region follower orders

        /// <summary>
        /// Killing or eating another follower. Each time the task is chosen the follower's
        /// motivation for it grows, and until it is motivated it only thinks of doing it; a safety
        /// frustration acts at once.
        /// </summary>
        static Tile AddFollowerVictimOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // One method serves both tasks: EatFollower uses the cannibal motivation and thought,
            // and KillFollower uses the murder ones.
            bool eat = task.task == Task.EatFollower;
            Motivation motivation = eat ? follower.CannibalMotivation : follower.MurderMotivation;
            ThoughtTrigger soonThought = eat ? ThoughtTrigger.CannibalizeSoon : ThoughtTrigger.MurderSoon;
            // Motivation is raised on every call, before any victim search, so a task that finds
            // no victim still builds it up.
            motivation.IncreaseMotivation();
            // For example, an unmotivated follower whose reason is Commandment stops here with the
            // soon thought, while one whose reason is SafetyFrustrated goes on to pick a victim.
            if (!motivation.IsMotivated && GetReason(task) != FollowerOrder.Reason.SafetyFrustrated)
            {
                follower.thoughtCollection.TriggerThought(soonThought);
                return null;
            }

            // Victims must be alive and not at sea. The follower itself is passed as ignore, in
            // addition to GetBestTarget's own self check.
            Predicate<Follower> isValidTarget = victim => victim && victim.IsAlive && !victim.IsAtSea;
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.followers, follower, isValidTarget);
            if (target.path == null)
                return null;

            Follower victimFollower = target.item;
            var order = CreateOrder(queue, task, victimFollower, eat ? FollowerModel.Cannibal : FollowerModel.Warrior);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, victimFollower, true));
            if (eat)
            {
                order.AddAction(Action.Create<Actions.EatFollower>().Set(true, victimFollower));
            }
            else
            {
                order.AddAction(Action.Create<Actions.KillFollower>().Set(true, victimFollower));
            }
            if (!TryAddOrder(agent, order))
                return null;

            // Motivation starts over only once the order is accepted, and the soon thought is
            // cleared along with it.
            motivation.ResetCurrent();
            follower.thoughtCollection.UnTriggerThought(soonThought);
            return victimFollower.centerTile;
        }

        static Tile AddReproduceOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            City city = follower.homeCity;
            // No predicate is given, so only null and claimed rite tiles are skipped.
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, city.riteTiles);
            if (target.path == null)
                return null;

            var order = CreateOrder(queue, task, target.item, FollowerModel.Lovemaker);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(Action.Create<Rite>().Set(follower, true));
            if (!TryAddOrder(agent, order))
                return null;

            // The rite gives the slot back when it ends or is skipped.
            city.riteParticipants++;
            // The rite tile itself is returned.
            return target.item;
        }

        /// <summary>
        /// The follower meets a partner who walks out from the city centre: it waits for the
        /// partner to arrive, socialises, then lets the partner go home.
        /// </summary>
        static Tile AddSocialiseOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            City city = follower.homeCity;
            // At the cap, no tile is searched.
            if (city.socialRiteParticipants >= Values.follower.maxFollowersSocialising)
                return null;

            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, city.socialRiteTiles);
            if (target.path == null)
                return null;

            Tile tile = target.item;
            Tile partnerTile = null;
            // The partner gets the unclaimed social rite tile nearest the chosen one by
            // RealDistance. For example, of two free tiles at distances 3 and 2, the one at 2 is
            // taken.
            for (int i = 0; i < city.socialRiteTiles.Count; i++)
            {
                Tile candidate = city.socialRiteTiles[i];
                if (candidate != tile && !candidate.isClaimed && (partnerTile == null || candidate.RealDistance(tile) < partnerTile.RealDistance(tile)))
                {
                    partnerTile = candidate;
                }
            }
            // With no other free rite tile there is nowhere for the partner to stand, so no order
            // is made.
            if (partnerTile == null)
                return null;

            // A coin toss, passed to both the partner and the rite so that the two match.
            bool isTalking = UnityEngine.Random.value < 0.5f;
            // waitingSemaphore is awaited at the partner's tile before the rite, and
            // triggerSemaphore is signalled after it.
            var waitingSemaphore = Memory.New<Semaphore>();
            var triggerSemaphore = Memory.New<Semaphore>();
            var order = CreateOrder(queue, task, tile, FollowerModel.Socialiser);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, tile));
            order.AddAction(Action.Create<SpawnSocialisePartner>().Set(true, partnerTile, waitingSemaphore, triggerSemaphore, isTalking));
            order.AddAction(Action.Create<WaitForSemaphore>().Set(waitingSemaphore, true, true, partnerTile));
            order.AddAction(Action.Create<SocialiseRite>().Set(follower, true, partnerTile.point, isTalking));
            order.AddAction(Action.Create<SignalSemaphore>().Set(triggerSemaphore, false));
            if (!TryAddOrder(agent, order))
                return null;

            // SocialiseRite gives the slot back when it ends or is skipped.
            city.socialRiteParticipants++;
            return tile;
        }

        #endregion

        #region migration orders

        /// <summary>
        /// The foundations that forbid migrating somewhere; a new city is not founded on such
        /// ground.
        /// </summary>
        static List<Word> GetMigrationRestrictions(List<CommandmentFoundation> affectedBy)
        {
            var restrictions = new List<Word>();
            for (int i = 0; i < affectedBy.Count; i++)
            {
                if (affectedBy[i].action == Verb.NotMigrate)
                    restrictions.Add(affectedBy[i].target);
            }
            return restrictions;
        }

        /// <summary>
        /// Moves into another city on the island that suits the commandments, or, when none
        /// does, founds a new city near the follower.
        /// </summary>
        static Tile AddMoveOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            List<CommandmentFoundation> affectedBy = queue.GetCommandments(task);

            var cities = new List<City>();
            foreach (City city in Map.current.cities)
            {
                // The candidates are other cities on the follower's island that Move accepts and
                // that still have a free hut tile.
                if (city != follower.homeCity && city.island == follower.island && Move.IsValidTarget(city) && city.followerDomain.AreThereAnyFreeHutTiles)
                    cities.Add(city);
            }
            // FilterCities runs only when commandments affect the task.
            if (affectedBy.Count > 0)
            {
                Move.FilterCities(cities, affectedBy);
            }

            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, cities);
            // A reachable city wins over founding a new one, and the walk length comes from the
            // path found here.
            if (target.path != null)
            {
                return AddMoveToCityOrder(queue, task, agent, follower, target.item, target.path.Count, null);
            }

            // The site is searched from lastTile for the task's most wanted word, avoiding the
            // words that NotMigrate commandments forbid.
            var location = follower.island.FindCityLocation(lastTile, task.GetHighestPriorityTarget(), GetMigrationRestrictions(affectedBy));
            if (!location.HasValue)
                return null;

            Tile center = location.Value._1;
            // The new site must also be reachable within the stamina left.
            List<Point> path = GetPathWithin(follower, lastTile, center, timeUnitsAvailable);
            if (path == null)
                return null;

            // The second part of the location lists the new city's tiles, copied into a list for
            // the claim and for BuildCity.
            return AddBuildCityOrder(queue, task, agent, follower, center, location.Value._2.ToList(), path.Count, null);
        }

        /// <summary>
        /// Sails to the nearest other island with a city to move into or room for a new one.
        /// Followers too old for the journey, or without the food for it, only think of it.
        /// </summary>
        static Tile AddMoveIslandOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile)
        {
            var thoughts = follower.thoughtCollection;
            // For example, with a maxAge of 60, an age of 55 and agesLeftToLiveOceanMigration of
            // 10, only 5 ages remain, so the follower only thinks of the journey.
            if (follower.maxAge - follower.age < Values.follower.agesLeftToLiveOceanMigration)
            {
                thoughts.TriggerThought(ThoughtTrigger.WantMigrateOceanTooOld);
                return null;
            }
            if (follower.food < follower.foodSatisfiedLevel)
            {
                thoughts.TriggerThought(ThoughtTrigger.WantMigrateOceanNoFood);
                return null;
            }

            Island fromIsland = follower.island;
            // Other islands, nearest first by the distance between their transforms.
            var islands = Map.current.world.islands
                .Where(island => island != fromIsland)
                .OrderBy(island => Vector3.Distance(island.transform.position, fromIsland.transform.position));

            // The first island with a valid city or a city site ends the search, whether or not
            // its order is accepted; islands with neither are passed over.
            foreach (Island island in islands)
            {
                City targetCity = null;
                // Takes the first city on the island that Move accepts and that has a free hut
                // tile; later cities are not compared.
                foreach (City city in island.cities)
                {
                    if (Move.IsValidTarget(city) && city.followerDomain.AreThereAnyFreeHutTiles)
                    {
                        targetCity = city;
                        break;
                    }
                }

                Tile result;
                if (targetCity != null)
                {
                    // Sea travel replaces the walk, so the path length passed on is 0.
                    var travel = CreateTravelAtSea(follower, lastTile, targetCity.centerTile);
                    result = AddMoveToCityOrder(queue, task, agent, follower, targetCity, 0, travel);
                }
                else
                {
                    var location = island.FindCityLocation();
                    // An island with neither a city to join nor a site to found one is passed
                    // over.
                    if (!location.isSome)
                        continue;

                    Tile center = location.value._1;
                    var travel = CreateTravelAtSea(follower, lastTile, center);
                    result = AddBuildCityOrder(queue, task, agent, follower, center, location.value._2.ToList(), 0, travel);
                }

                if (result != null)
                {
                    thoughts.TriggerThought(ThoughtTrigger.ExcitedOceanJourney);
                }
                return result;
            }

            return null;
        }

        static TravelAtSea CreateTravelAtSea(Follower follower, Tile fromTile, Tile toTile)
        {
            // The straight-line distance between the tiles' points, in tiles. For example, points
            // 30 apart on an island with tileSize 2 are 15 tiles apart, and
            // GetTimeUnitsBySeaDistance turns that into the travel time.
            float tileDistance = Vector3.Distance(fromTile.point, toTile.point) / follower.island.tileSize;
            return Action.Create<TravelAtSea>().Set(false, TravelAtSea.GetTimeUnitsBySeaDistance(tileDistance), default(Vector2), null, follower.island, toTile);
        }

        /// <summary>
        /// Walks (or, with travel, sails) to the city and moves into a free hut tile there. The
        /// follower counts as migrating until the move ends.
        /// </summary>
        static Tile AddMoveToCityOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, City city, int pathLength, TravelAtSea travel)
        {
            // The hut tile is taken before the order is built, and a rejected order gives it back
            // below.
            Tile hutTile = city.followerDomain.TakeFreeHutTile(null);
            if (hutTile == null)
            {
                // travel was built by the caller for this order; when it goes unused it is
                // destroyed here.
                if (travel != null)
                    travel.Destroy();
                return null;
            }

            // No claim is passed, since TakeFreeHutTile already holds the hut tile.
            var order = CreateOrder(queue, task, null, FollowerModel.Settler);
            if (travel != null)
            {
                order.AddAction(travel);
            }
            else
            {
                // Without travel, the follower walks to the city using the path length that
                // AddMoveOrder found.
                order.AddAction(Action.Create<WalkToTarget>().Set(pathLength, false, city));
            }
            order.AddAction(Action.Create<Move>().Set(true, city, hutTile, follower));
            if (!TryAddOrder(agent, order))
            {
                city.followerDomain.ReturnFreeHutTile(hutTile);
                return null;
            }

            // Set only once the order is queued; OwnWill leaves migrating followers out of the
            // count that moving needs.
            follower.Migration = Smooth.Algebraics.Option.Some(new Migration());
            return city.centerTile;
        }

        /// <summary>
        /// Walks (or, with travel, sails) to the centre and founds a city on the given tiles. Without
        /// the metal for it the follower only wishes it could.
        /// </summary>
        static Tile AddBuildCityOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile center, List<Tile> tiles, int pathLength, TravelAtSea travel)
        {
            // The cost is based on the home city and checked against its store. For example, a
            // cost of 20 with 15 metal in store stops here.
            float metalCost = BuildCity.GetMetalCost(follower.homeCity);
            if (follower.homeCity.cProps.storage.totalMetal < metalCost)
            {
                follower.thoughtCollection.TriggerThought(ThoughtTrigger.WantBuildCityNoMetal);
                if (travel != null)
                    travel.Destroy();
                return null;
            }

            List<CommandmentFoundation> affectedBy = queue.GetCommandments(task);
            TileDomain domain = follower.map.CreateFollowerDomain(center);

            // The new city's ground is kept from other builders until the order ends.
            var claim = new MultiClaimable(tiles.Count);
            claim.Add(tiles);

            var order = CreateOrder(queue, task, claim, FollowerModel.Settler);
            if (travel != null)
            {
                order.AddAction(travel);
            }
            else
            {
                order.AddAction(Action.Create<WalkToTarget>().Set(pathLength, false, center));
            }
            // The cost, the commandments and the home city all go to BuildCity as they stand at
            // planning time.
            order.AddAction(Action.Create<BuildCity>().Set(true, center, tiles, domain, metalCost, affectedBy, follower.homeCity));
            if (!TryAddOrder(agent, order))
                return null;

            // Counts as an upcoming city until BuildCity ends.
            follower.SetBuildingCity(true);
            // Clears an earlier no-metal wish once a city is under way.
            follower.thoughtCollection.UnTriggerThought(ThoughtTrigger.WantBuildCityNoMetal);
            return center;
        }

        #endregion

        #region building orders

        /// <summary>
        /// Erects the city's monument once that is possible, and afterwards pays its tiers from the
        /// city's store.
        /// </summary>
        static Tile AddBuildMonumentOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            City city = follower.homeCity;
            CityMonument monument = city.cProps.monument;
            Tile tile = monument.centerTile;

            // Before erection only the erect step is possible; once erected, the tiers are paid
            // through AddProgressBuildProjectOrder.
            if (monument.BuildIsPossible)
            {
                // One builder erects it.
                if (tile == null || tile.isClaimed)
                    return null;

                List<Point> path = GetPathWithin(follower, lastTile, tile, timeUnitsAvailable);
                if (path == null)
                    return null;

                // The monument tile is the claim, so a second builder stops at the claimed check
                // above.
                var order = CreateOrder(queue, task, tile, FollowerModel.Builder);
                order.AddAction(Action.Create<WalkToTarget>().Set(path.Count, false, tile));
                order.AddAction(Action.Create<ErectMonument>().Set(true, city));
                return TryAddOrder(agent, order) ? tile : null;
            }

            if (monument.IsErected && monument.buildingProject != null)
            {
                return AddProgressBuildProjectOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable, monument.buildingProject, tile);
            }

            return null;
        }

        static Tile AddBuildExpertiseOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            CityExpertise expertise = follower.homeCity.cProps.expertise;
            // What the city qualifies for: a new building is placed on a free tile by the city,
            // as a farm finds its tile; an upgrade takes on its next tier's cost.
            var qualified = ListPool<ExpertiseType>.Instance.Borrow();
            // Fills the pooled list with every expertise type ready for its next tier.
            expertise.QualifiedForNextBuildTier(qualified);
            foreach (ExpertiseType type in qualified)
            {
                ExpertiseBuilding existing = expertise.GetExpertiseBuilding(type);
                if (existing != null)
                {
                    // An existing building only takes on its next tier's cost here; the work
                    // itself comes from the loop below.
                    existing.AddProjectCost();
                }
                else if (expertise.HasFreeExpertiseSlot)
                {
                    // The site is found the way a farm's tile is found, from the start tile and
                    // stamina, but nothing is claimed and no order comes of it.
                    var site = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, follower.homeCity.influence.tiles, null, BuildFarm.isValidTargetWithExtras);
                    if (site.path != null)
                        expertise.AddData(type, site.item);
                }
            }
            ListPool<ExpertiseType>.Instance.Release(qualified);

            // Every building of the city is built on, also before its first tier makes its
            // expertise one of the two acquired.
            foreach (ExpertiseType type in Enum<ExpertiseType>.Values)
            {
                ExpertiseBuilding building = expertise.GetExpertiseBuilding(type);
                if (building == null || building.BuildingProject == null)
                    continue;

                // The first building whose project yields an order ends the task; the other
                // buildings wait for a later decide.
                Tile tile = AddProgressBuildProjectOrder(queue, task, agent, follower, lastTile, timeUnitsAvailable, building.BuildingProject, building.centerTile);
                if (tile != null)
                    return tile;
            }
            return null;
        }

        static Tile AddProgressBuildProjectOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable, BuildingProject project, Tile tile)
        {
            if (project.IsComplete)
                return null;

            // For example, a project owing only gems, with no gems in store, gives Undefined and
            // no order.
            Resource resource = GetResourceToBuildWith(project, follower.homeCity.cProps.storage);
            if (resource == Resource.Undefined)
                return null;

            List<Point> path = GetPathWithin(follower, lastTile, tile, timeUnitsAvailable);
            if (path == null)
                return null;

            // No claim is passed, so several builders may work the same project at once.
            var order = CreateOrder(queue, task, null, FollowerModel.Builder);
            order.AddAction(Action.Create<WalkToTarget>().Set(path.Count, false, tile));
            order.AddAction(Action.Create<ProgressBuildProject>().Set(true, resource, project));
            return TryAddOrder(agent, order) ? tile : null;
        }

        static Tile AddBuildHutOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            City city = follower.homeCity;
            ConstructionSite site = city.hutConstructionSite;
            // Hut building needs the city's flag and a construction site. The flag is cleared once
            // an order queues, so a second follower stops here.
            if (!city.canBuildHut || site == null)
                return null;

            List<Point> path = GetPathWithin(follower, lastTile, site.Tile, timeUnitsAvailable);
            if (path == null)
                return null;

            var order = CreateOrder(queue, task, null, FollowerModel.Builder);
            order.AddAction(Action.Create<WalkToTarget>().Set(path.Count, false, site.Tile));
            order.AddAction(Action.Create<BuildHut>().Set(true, site));
            if (!TryAddOrder(agent, order))
                return null;

            // One builder per hut; BuildHut opens hut building again if it does not finish.
            city.canBuildHut = false;
            return site.Tile;
        }

        /// <summary>
        /// Works the city's terraform project, starting one towards the most wanted biome when the
        /// city has none. Except for desert the follower first fetches water from the project's
        /// water sources.
        /// </summary>
        static Tile AddTerraformOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            City city = follower.homeCity;
            CityTerraformProject project = city.terraformProject;
            // A city works one terraform project at a time, and a new one is made only when there
            // is none.
            if (project == null)
            {
                // The task's most wanted target word must be a biome word.
                Word biome = task.GetHighestPriorityTarget();
                if (!CommandmentInterpreter.IsBiomeWord(biome))
                    return null;

                project = CityTerraformProject.Create(follower, biome);
                if (project == null)
                    return null;

                // Stored on the city before the checks below, so a later task reuses the project
                // even if this order fails.
                city.terraformProject = project;
                project.SendBulletinMessage(city);
            }
            if (project.IsFinished || project.workTiles == null)
                return null;

            // Desert needs no water; every other target biome sends the follower to a water source
            // first.
            bool gatherWater = project.GetTargetBiome() != Word.Desert;
            var water = new PotentialTarget<Tile>();
            Tile workStart = lastTile;
            int workTimeUnits = timeUnitsAvailable;
            if (gatherWater)
            {
                // Water comes first, so the work tile is searched from the water source with the
                // stamina that path leaves. For example, 40 units minus a water path of 15 leave
                // 25 for the way to the work tile.
                water = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, project.waterSourceTiles);
                if (water.path == null)
                    return null;
                // The water source becomes the start of the second search.
                workStart = water.item;
                workTimeUnits -= water.pathCost;
            }

            var target = GetBestTarget(follower, workStart, workTimeUnits, queue, task, project.workTiles);
            if (target.path == null)
                return null;

            // The work tile is the claim; the water source is not claimed.
            var order = CreateOrder(queue, task, target.item, FollowerModel.Terraformer);
            if (gatherWater)
            {
                order.AddAction(Action.Create<WalkToTarget>().Set(water.path.Count, false, water.item));
                order.AddAction(Action.Create<GatherWater>().Set(true, water.item, project));
            }
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, true, target.item));
            order.AddAction(Action.Create<Terraform>().Set(true, target.item, project, gatherWater));
            return TryAddOrder(agent, order) ? target.item : null;
        }

        #endregion

        #region other orders

        /// <summary>
        /// Praises the most wanted word at the best target that stands for it.
        /// </summary>
        static Tile AddPraiseOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Follower follower, Tile lastTile, int timeUnitsAvailable)
        {
            // Unassigned means that no target word has a priority above zero.
            Word word = task.GetHighestPriorityTarget();
            if (word == Word.Unassigned)
                return null;

            var targets = ListPool<ITarget>.Instance.Borrow();
            // Fills the pooled list with targets relevant to praising the word; the list is
            // released right after the search and the chosen target is kept.
            TileExtensions.FillListWithPraiseRelevance(targets, follower, word);
            var target = GetBestTarget(follower, lastTile, timeUnitsAvailable, queue, task, targets);
            ListPool<ITarget>.Instance.Release(targets);
            if (target.path == null)
                return null;

            var order = CreateOrder(queue, task, null, FollowerModel.Priest);
            order.AddAction(Action.Create<WalkToTarget>().Set(target.path.Count, false, target.item));
            order.AddAction(Action.Create<Praise>().Set(true, target.item, word));
            return TryAddOrder(agent, order) ? target.item.centerTile : null;
        }

        /// <summary>
        /// Idles where the follower stands for the shortest stretch of work.
        /// </summary>
        static Tile AddDoNothingOrder(TaskQueue queue, PotentialTask task, FollowerAgent agent, Tile lastTile)
        {
            var order = CreateOrder(queue, task, null, FollowerModel.None);
            // Waits for the follower's minimum work time and returns lastTile, so the next task is
            // pathed from the same place.
            order.AddAction(Action.Create<Wait>().Set(false, Values.follower.minWorkTime, false, null));
            return TryAddOrder(agent, order) ? lastTile : null;
        }

        #endregion
    }
}
