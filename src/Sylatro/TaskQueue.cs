/*
 * Holds one PotentialTask per kind of task as public fields, and the constructor gathers them into
 * allTasks by reflection. Priorities come in by resource or by expertise and fan out to related
 * tasks at set weightings, with composite resources recursing into simpler ones. Queue-wide target
 * priorities and the commandment foundations behind them are kept beside the tasks. GetSortedList
 * returns the non-vetoed tasks by descending priority, GetCommandments merges queue and task
 * foundations, and Clear empties everything so the queue can be reused.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

namespace Sylatro
{
    public class TaskQueue
    {

        /// <summary>
        /// Filled once by the constructor with every public PotentialTask field below.
        /// </summary>
        public List<PotentialTask> allTasks;

        public PotentialTask move = new PotentialTask { task = Task.Move };
        public PotentialTask farm = new PotentialTask { task = Task.Farm };
        public PotentialTask buildFarm = new PotentialTask { task = Task.BuildFarm };
        public PotentialTask destroyFarm = new PotentialTask { task = Task.DestroyFarm };
        public PotentialTask mineMetal = new PotentialTask { task = Task.MineMetal };
        public PotentialTask buildMetalMine = new PotentialTask { task = Task.BuildMetalMine };
        public PotentialTask destroyMetalMine = new PotentialTask { task = Task.DestroyMetalMine };
        public PotentialTask mineGem = new PotentialTask { task = Task.MineGem };
        public PotentialTask buildGemMine = new PotentialTask { task = Task.BuildGemMine };
        public PotentialTask destroyGemMine = new PotentialTask { task = Task.DestroyGemMine };
        public PotentialTask mineGold = new PotentialTask { task = Task.MineGold };
        public PotentialTask buildGoldMine = new PotentialTask { task = Task.BuildGoldMine };
        public PotentialTask destroyGoldMine = new PotentialTask { task = Task.DestroyGoldMine };
        public PotentialTask mineObsidian = new PotentialTask { task = Task.MineObsidian };
        public PotentialTask buildObsidianMine = new PotentialTask { task = Task.BuildObsidianMine };
        public PotentialTask destroyObsidianMine = new PotentialTask { task = Task.DestroyObsidianMine };
        public PotentialTask reproduce = new PotentialTask { task = Task.Reproduce };
        public PotentialTask eat = new PotentialTask { task = Task.Eat };
        public PotentialTask fast = new PotentialTask { task = Task.Fast };
        public PotentialTask trade = new PotentialTask { task = Task.Trade };
        public PotentialTask destroyTrade = new PotentialTask { task = Task.DestroyTrade };
        public PotentialTask createAlliance = new PotentialTask { task = Task.CreateAlliance };
        public PotentialTask destroyAlliance = new PotentialTask { task = Task.DestroyAlliance };
        public PotentialTask createWar = new PotentialTask { task = Task.CreateWar };
        public PotentialTask destroyWar = new PotentialTask { task = Task.DestroyWar };
        public PotentialTask socialise = new PotentialTask { task = Task.Socialise };
        public PotentialTask fishAtSea = new PotentialTask { task = Task.FishAtSea };
        public PotentialTask destroyFish = new PotentialTask { task = Task.DestroyFish };
        public PotentialTask feedFish = new PotentialTask { task = Task.FeedFish };
        public PotentialTask moveIsland = new PotentialTask { task = Task.MoveIsland };
        public PotentialTask buildMonument = new PotentialTask { task = Task.BuildMonument };
        public PotentialTask buildExpertise = new PotentialTask { task = Task.BuildExpertise };
        public PotentialTask doNothing = new PotentialTask { task = Task.DoNothing };
        public PotentialTask pickBerries = new PotentialTask { task = Task.PickBerries };
        public PotentialTask plantBerries = new PotentialTask { task = Task.PlantBerries };
        public PotentialTask destroyBerries = new PotentialTask { task = Task.DestroyBerries };
        public PotentialTask terraform = new PotentialTask { task = Task.Terraform };
        public PotentialTask buildHut = new PotentialTask { task = Task.BuildHut };
        /// <summary>
        /// The entries from here set requiresTargets, and praise sets skipTargetPriority; the other
        /// tasks keep the defaults for both.
        /// </summary>
        public PotentialTask huntFriendly = new PotentialTask { task = Task.HuntFriendly, requiresTargets = true };
        public PotentialTask huntDangerous = new PotentialTask { task = Task.HuntDangerous, requiresTargets = true };
        public PotentialTask destroyAnimals = new PotentialTask { task = Task.DestroyAnimals, requiresTargets = true };
        public PotentialTask feedFriendly = new PotentialTask { task = Task.FeedFriendly, requiresTargets = true };
        public PotentialTask feedDangerous = new PotentialTask { task = Task.FeedDangerous, requiresTargets = true };
        public PotentialTask eatFollower = new PotentialTask { task = Task.EatFollower, requiresTargets = true };
        public PotentialTask killFollower = new PotentialTask { task = Task.KillFollower, requiresTargets = true };
        public PotentialTask dontTradeProperty = new PotentialTask { task = Task.DontTradeProperty, requiresTargets = true };
        public PotentialTask scareOffAnimals = new PotentialTask { task = Task.ScareOffAnimals, requiresTargets = true };
        public PotentialTask praise = new PotentialTask { task = Task.Praise, skipTargetPriority = true };

        /// <summary>
        /// Queue-wide priority per target word, summed by AddTargetPriority.
        /// </summary>
        public Dictionary<Word, float> targetPriorities = new Dictionary<Word, float>();

        /// <summary>
        /// Commandment foundations that added target priority; being a set, it holds each
        /// foundation once.
        /// </summary>
        public HashSet<CommandmentFoundation> affectedBy = new HashSet<CommandmentFoundation>();

        public TaskQueue() // Perform in constructor to prevent errors if new PotentialTasks are added.
        {
            // Field initializers have already run, so GetValue returns the created tasks.
            // GetFields returns public fields of every type, so non-task fields are skipped and
            // the list capacity is only an upper bound. Reflection gives no fixed field order, so
            // the order of allTasks is not guaranteed.
            System.Reflection.FieldInfo[] fields = GetType().GetFields();
            allTasks = new List<PotentialTask>(fields.Length);

            for (int i = 0, c = fields.Length; i < c; i++)
            {
                System.Reflection.FieldInfo field = fields[i];

                if (field.FieldType != typeof(PotentialTask))
                    continue;

                allTasks.Add((PotentialTask)field.GetValue(this));
            }
        }

        /// <summary>
        /// Resets every task and both queue-wide collections so the queue can be filled again.
        /// </summary>
        public void Clear()
        {
            foreach (PotentialTask task in allTasks)
                task.Clear();

            targetPriorities.Clear();
            affectedBy.Clear();
        }

        /// <summary>
        /// Deltas for the same target add up: 2 then -0.5 leaves 1.5. The foundation is recorded
        /// even when delta is zero.
        /// </summary>
        public void AddTargetPriority(Word target, float delta, CommandmentFoundation foundaton)
        {
            float count;
            bool contains = targetPriorities.TryGetValue(target, out count);

            if (contains)
            {
                targetPriorities[target] = count + delta;
            }
            else
            {
                targetPriorities.Add(target, delta);
            }

            affectedBy.Add(foundaton);
        }

        /// <summary>
        /// Spreads a priority over the tasks that produce the resource. Composite resources recurse
        /// into simpler ones, and no case leads back to itself, so the recursion ends. None and
        /// Faith add nothing.
        /// </summary>
        public void AddResourcePriority(PotentialResources resource, CityProperties cProps, float priority, FollowerOrder.Reason reason)
        {
            switch (resource)
            {
                case PotentialResources.None:
                    {
                        break;
                    }

                case PotentialResources.Food:
                    {
                        pickBerries.AddPriority(priority, reason);
                        farm.AddPriority(priority, reason);
                        fishAtSea.AddPriority(priority, reason);
                        // Building a farm gets 70% of the weight given to gathering food directly.
                        buildFarm.AddPriority(priority * 0.7f, reason);
                        huntFriendly.AddPriority(priority, reason);
                        huntFriendly.AddSmallPrioToFriendlyAnimals();
                        // Dangerous hunting needs the trait and a random roll below its chance, so
                        // repeated calls with the same input can differ.
                        if (cProps.cityTraits.traitBonuses.HuntsDangerous && UnityEngine.Random.value < cProps.cityTraits.traitBonuses.HuntDangerousChance)
                        {
                            huntDangerous.AddPriority(priority, reason);
                            huntDangerous.AddSmallPrioToDangerousAnimals();
                        }
                        break;
                    }

                case PotentialResources.Metal:
                    {
                        mineMetal.AddPriority(priority, reason);
                        buildMetalMine.AddPriority(priority * 0.7f, reason);
                        break;
                    }

                case PotentialResources.Gems:
                    {
                        mineGem.AddPriority(priority, reason);
                        buildGemMine.AddPriority(priority * 0.7f, reason);
                        break;
                    }

                case PotentialResources.Gold:
                    {
                        mineGold.AddPriority(priority, reason);
                        buildGoldMine.AddPriority(priority * 0.7f, reason);
                        break;
                    }

                case PotentialResources.Obsidian:
                    {
                        mineObsidian.AddPriority(priority, reason);
                        buildObsidianMine.AddPriority(priority * 0.7f, reason);
                        break;
                    }

                case PotentialResources.Wealth:
                    {
                        trade.AddPriority(priority, reason);

                        // With priority 10, trade gets 10, and each of gems, gold and obsidian
                        // gets 5 toward mining and 3.5 toward building a mine.
                        AddResourcePriority(PotentialResources.Gems, cProps, priority * 0.5f, reason);
                        AddResourcePriority(PotentialResources.Gold, cProps, priority * 0.5f, reason);
                        AddResourcePriority(PotentialResources.Obsidian, cProps, priority * 0.5f, reason);

                        break;
                    }

                case PotentialResources.Prosperity:
                    {
                        AddResourcePriority(PotentialResources.Food, cProps, priority, reason);
                        AddResourcePriority(PotentialResources.Gems, cProps, priority * 0.5f, reason);
                        AddResourcePriority(PotentialResources.Gold, cProps, priority * 0.5f, reason);
                        AddResourcePriority(PotentialResources.Obsidian, cProps, priority * 0.5f, reason);
                        break;
                    }

                case PotentialResources.Production:
                    {
                        // Production adds Metal and Wealth at full weight, so priority 10 gives
                        // mineMetal 10, trade 10 and each precious-mine task 5.
                        AddResourcePriority(PotentialResources.Metal, cProps, priority, reason);
                        AddResourcePriority(PotentialResources.Wealth, cProps, priority, reason);
                        break;
                    }

                case PotentialResources.Expertise:
                    {
                        float multi = Values.follower.expertiseWillEffect;

                        // At most one fallback applies, and low prosperity (under 10% of its
                        // maximum) is checked before low production. Both acquired expertises then
                        // add their own priorities.
                        if (cProps.storage.GetProsperity() < cProps.storage.ProsperityMax * 0.1f)
                        {
                            AddResourcePriority(PotentialResources.Prosperity, cProps, priority * multi, reason);
                        }
                        else if (cProps.storage.GetProduction() < cProps.storage.ProductionMax * 0.1f)
                        {
                            AddResourcePriority(PotentialResources.Production, cProps, priority * multi, reason);
                        }

                        // Passes the unscaled priority, because AddPrioritiesForExpertise applies
                        // the multiplier itself.
                        AddPrioritiesForExpertise(cProps.expertise.firstAcquiredExpertise, priority, reason);
                        AddPrioritiesForExpertise(cProps.expertise.secondAcquiredExpertise, priority, reason);

                        break;
                    }

                case PotentialResources.Faith:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// multiMinor is 70% of the expertise multiplier; for example, priority 10 with a
        /// multiplier of 2 gives 20 to a main task and 14 to a minor one. Warfare, Diplomacy,
        /// Trading and None add nothing.
        /// </summary>
        public void AddPrioritiesForExpertise(ExpertiseType expertise, float priority, FollowerOrder.Reason reason)
        {
            float multi = Values.follower.expertiseWillEffect;
            float multiMinor = Values.follower.expertiseWillEffect * 0.7f;

            switch (expertise)
            {
                case ExpertiseType.None:
                    {
                        break;
                    }

                case ExpertiseType.Mining:
                    {
                        mineMetal.AddPriority(priority * multi, reason);

                        buildMetalMine.AddPriority(priority * multiMinor, reason);

                        buildGemMine.AddPriority(priority * multi, reason);
                        mineGem.AddPriority(priority * multiMinor, reason);
                        break;
                    }

                case ExpertiseType.Warfare:
                    {
                        break;
                    }

                case ExpertiseType.Construction:
                    {
                        buildFarm.AddPriority(priority * multi, reason);

                        buildGemMine.AddPriority(priority * multi, reason);
                        buildMetalMine.AddPriority(priority * multi, reason);
                        break;
                    }

                case ExpertiseType.Granary:
                    {
                        farm.AddPriority(priority * multi, reason);
                        buildFarm.AddPriority(priority * multiMinor, reason);
                        break;
                    }

                case ExpertiseType.Diplomacy:
                    {
                        break;
                    }

                case ExpertiseType.Trading:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Works on a copy so allTasks keeps its order. Sorting is by descending priority, and
        /// List.Sort is unstable, so tasks with equal priority come out in no fixed order.
        /// </summary>
        public List<PotentialTask> GetSortedList(bool removeVetoed = true)
        {
            var sorted = new List<PotentialTask>(allTasks);

            if (removeVetoed)
                sorted.RemoveAll(isVetoed);

            sorted.Sort(prioSort);

            return sorted;
        }

        /// <summary>
        /// Queue-wide foundations come first, then the task's own; a foundation found in both
        /// appears twice.
        /// </summary>
        public List<CommandmentFoundation> GetCommandments(PotentialTask action)
        {
            var list = new List<CommandmentFoundation>(affectedBy.Count + action.affectedBy.Count);
            list.AddRange(affectedBy);
            list.AddRange(action.affectedBy);
            return list;
        }

        private static bool IsVetoed(PotentialTask action)
        {
            return action.veto == true;
        }

        private static int PrioSort(PotentialTask a, PotentialTask b)
        {
            return b.priority.CompareTo(a.priority);
        }

        // Predicate = instance of a delegate that represents a 'method' that returns bool, when passed the object it is instantiated with.
        static Predicate<PotentialTask> isVetoed = IsVetoed;

        /// <summary>
        /// Both delegates live in static fields, so GetSortedList reuses them instead of creating
        /// new delegates from the method groups on each call.
        /// </summary>
        static Comparison<PotentialTask> prioSort = PrioSort;
    }
}
