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
    /// <summary>
    /// Builds follower orders and picks targets for tasks; every order is made with
    /// FollowerOrder.Create().SetAndClear before its actions are added.
    /// </summary>
    static class OrderBuilder
    {
        /// <summary>
        /// With alsoWalkHome the follower gets two orders, walk home then rest and decide;
        /// otherwise one decide order, shaped by whether it already stands in its home hut.
        /// </summary>
        public static void AddDecideOrderToFollowerAgent(Follower follower, bool alsoWalkHome = true)
        {
            var agent = follower.agent;
            if (alsoWalkHome)
            {
                // The task of the walk order depends on whether the last main action was a move:
                // after a move it idles at the hut, otherwise it counts as tired at a random
                // location.
                var walkHomeOrder = FollowerOrder.Create().SetAndClear(
                    agent.GetLastMainActionType() == Task.Move ? Task.GoingHome : Task.Rest,
                    null,
                    null,
                    FollowerModel.Keep,
                    FollowerOrder.Reason.Tired,
                    Need.Unassigned);
                walkHomeOrder.AddAction(Action.Create<WalkToTarget>().Set(0, false, follower.homeHut, false, false, false));

                // The walk home is queued without stamina cost, while the decide order that
                // follows uses the normal AddOrder.
                agent.AddOrderNoStaminaCost(walkHomeOrder);

                bool esteemFrustrated = follower.homeCity.Needs.esteem.FrustratedThresholdReached;
                var decideOrder = FollowerOrder.Create().SetAndClear(
                    Task.Rest,
                    null,
                    null,
                    FollowerModel.Keep,
                    FollowerOrder.Reason.Tired,
                    esteemFrustrated ? Need.Esteem : Need.Unassigned);
                // The hut is entered before resting and left only after FollowerDecide, so the
                // decision happens inside the hut.
                decideOrder.AddAction(Action.Create<SwitchHut>().Set(false, SwitchHut.Mode.Enter));
                decideOrder.AddAction(Action.Create<Rest>().Set(follower, false));
                decideOrder.AddAction(Action.Create<FollowerDecide>());
                decideOrder.AddAction(Action.Create<SwitchHut>().Set(true, SwitchHut.Mode.Exit));

                agent.AddOrder(decideOrder);
            }
            else
            {
                // Compares the follower's tile with the hut's centre tile; any other tile takes
                // the wait-and-decide branch even if it lies next to the hut.
                bool decideIsInSameHut = follower.centerTile == follower.homeHut.centerTile;

                if (decideIsInSameHut)
                {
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
                    // Away from home the follower waits one unit in place before deciding rather
                    // than entering a hut.
                    order.AddAction(Action.Create<Wait>().Set(false, 1, false, null));
                    order.AddAction(Action.Create<FollowerDecide>());
                    agent.AddOrder(order);
                }
            }
        }

        [System.Diagnostics.DebuggerDisplay("{item} ({priority})")]
        struct PotentialTarget<T>
        {
            public T item;
            public List<Point> path;
            public int pathCost;
            public float priority;

            /// <summary>
            /// Sorts in descending order by comparing b to a, so the highest priority comes first.
            /// </summary>
            public static int PrioSort(PotentialTarget<T> a, PotentialTarget<T> b)
            {
                return b.priority.CompareTo(a.priority);
            }

            /// <summary>
            /// Cached delegate so that Sort does not allocate a new Comparison on each call.
            /// </summary>
            public static Comparison<PotentialTarget<T>> prioSort = PrioSort;
        }

        /// <summary>
        /// Maps mining, mine-building and mine-destroying tasks to their ore word and type; any
        /// other task returns false with Word.Death and OreType.NoOre as fillers.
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
        /// Scores every usable item in set, then walks them in priority order and returns the first
        /// one that has a path within timeUnitsAvailable; an empty PotentialTarget (item default,
        /// path null) means none was found.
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
            if (set == null || set.Count == 0)
            {
                return new PotentialTarget<T>();
            }

            var potentialTargets = ListPool<PotentialTarget<T>>.Instance.Borrow();
            // Reserves for the whole set, an upper bound, since filtering only removes items.
            potentialTargets.Reserve(set.Count);

            foreach (var item in set)
            {
                // skip items that are to be ignored, are invalid, claimed or dangerous
                if (item == null
                    || item.Equals(ignore)
                    || isValidTarget != null && !isValidTarget(item))
                    continue;

                // A follower never picks itself as a target.
                if ((object)item as Follower == follower)
                    continue;

                // This cast throws if an item does not implement IClaimable, so every T passed
                // here must implement it.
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

                // Example: a tile distance of 20 becomes 10 before being turned into time units,
                // and each 10 time units take 1 from the priority.
                int distance = TileHelpers.Distance(lastTile, item.centerTile) / 2;
                int timeUnitsDistance = TimeUnitCosts.GetCostForDistance(distance);
                potentialTarget.priority -= timeUnitsDistance / 10f;

                IWorkable workable = item as IWorkable;
                if (workable != null)
                {
                    int minWorkTimeFollower = Values.follower.minWorkTime;
                    int avWorkTimeTarget = workable.availableWorkTime;
                    // pathCost is still 0 here, so this only checks that the minimum work time
                    // fits in the time available; the real path cost is checked after sorting.
                    if (avWorkTimeTarget < minWorkTimeFollower ||
                        potentialTarget.pathCost + minWorkTimeFollower > timeUnitsAvailable)
                    {
                        continue;
                    }

                    // More available work raises the priority: 50 time units add 5.
                    potentialTarget.priority += avWorkTimeTarget / 10f;
                }

                float itemPriority = 0f;

                if (!task.skipTargetPriority)
                {
                    var wordApplicable = item as IWordApplicable;
                    if (wordApplicable != null)
                    {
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

                // Tasks that require targets keep only items with positive commandment priority;
                // with skipTargetPriority set, itemPriority stays 0, so such tasks keep no target.
                if (!task.requiresTargets || itemPriority > 0)
                {
                    potentialTargets.Add(potentialTarget);
                }
            }

            potentialTargets.Sort(PotentialTarget<T>.prioSort);

            int targetCount = potentialTargets.Count;
            // Pathfinding runs only in priority order and stops at the first success, so
            // lower-ranked items are never pathed.
            for (int index = 0; index < targetCount; ++index)
            {
                var t = potentialTargets[index];

                // calculate the path cost
                t.path = new List<Point>();
                follower.island.FindPath(lastTile, t.item.centerTile, t.path, false);
                if (t.path.Count == 0)
                {
                    continue;
                }

                // staminaModificationPerWalkedTile is negated here, so a negative stamina change
                // yields a positive cost.
                t.pathCost = Mathf.RoundToInt(TimeUnitCosts.GetCostForPath(t.path) * -Values.follower.staminaModificationPerWalkedTile);
                if (t.pathCost > timeUnitsAvailable)
                {
                    continue;
                }

                // The pooled list is released on both exits; t is a struct copy, so returning it
                // after release is unaffected.
                ListPool<PotentialTarget<T>>.Instance.Release(potentialTargets);
                return t;
            }

            ListPool<PotentialTarget<T>>.Instance.Release(potentialTargets);
            return new PotentialTarget<T>();
        }
    }
}
