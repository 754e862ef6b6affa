/*
 * Holds one task's scoring while a follower plans: the summed priority, the share from
 * commandments, a veto, per-word target priorities and the commandments that touched it.
 * AddPriority and AddTargetPriority accumulate values, while GetHighestReason and
 * GetHighestPriorityTarget read the strongest back for OrderBuilder. Clear resets the scores so
 * the object can be reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sylatro
{
    [System.Diagnostics.DebuggerDisplay("{task} ({priority}, {veto})")]
    public class PotentialTask
    {
        public Task task;
        /// <summary>
        /// When set, OrderBuilder keeps only targets whose commandment priority is above zero.
        /// </summary>
        public bool requiresTargets;

        public float priority;

        public float priorityByCommandment;

        public bool veto;

        public Dictionary<Word, float> targetPriorities = new Dictionary<Word, float>();
        public HashSet<CommandmentFoundation> affectedBy = Memory.New<HashSet<CommandmentFoundation>>();

        private Dictionary<ReasonForWar, float> reasonsForWar = new Dictionary<ReasonForWar, float>();
        private Dictionary<FollowerOrder.Reason, float> reasons = new Dictionary<FollowerOrder.Reason, float>();

        /// <summary>
        /// When set, GetBestTarget leaves commandment target priorities out of a target's score.
        /// </summary>
        public bool skipTargetPriority;

        public PotentialTask()
        {
        }

        public bool AnyTargetPriorityAboveZero
        {
            get
            {
                foreach (var pair in targetPriorities)
                {
                    if (pair.Value > 0f) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Clear resets reasons as well as reasonsForWar, so reason weights start fresh on each use.
        /// </summary>
        public void Clear()
        {
            targetPriorities.Clear();
            affectedBy.Clear();
            priority = 0f;
            priorityByCommandment = 0;
            veto = false;
            reasonsForWar.Clear();
            reasons.Clear();
        }

        public void AddReasonForWar(ReasonForWar reason, float priority)
        {
            if (reasonsForWar.ContainsKey(reason))
            {
                reasonsForWar[reason] += priority;
            }
            else
            {
                reasonsForWar.Add(reason, priority);
            }
        }

        /// <summary>
        /// With no entries the result is Hate. Otherwise the reason with the largest total above
        /// zero wins, and if no total is above zero the result stays Count; for example, totals of
        /// 2 and 5 give the reason with 5.
        /// </summary>
        public ReasonForWar GetHighestReasonForWar()
        {
            if (reasonsForWar.Count == 0)
                return ReasonForWar.Hate;

            var highestReason = ReasonForWar.Count;
            for (int i = 0; i < (int)ReasonForWar.Count; i++)
            {
                if (!reasonsForWar.ContainsKey((ReasonForWar)i))
                    continue;
                // The comparison is strict, so on equal totals the lower enum value stays.
                if (reasonsForWar[(ReasonForWar)i] > (reasonsForWar.ContainsKey(highestReason) ? reasonsForWar[highestReason] : 0))
                {
                    highestReason = (ReasonForWar)i;
                }
            }

            return highestReason;
        }

        /// <summary>
        /// priority takes the signed delta, while the reason's weight grows by its absolute value.
        /// For example, -3 for Commandment lowers priority and priorityByCommandment by 3 but adds
        /// 3 to the Commandment weight.
        /// </summary>
        public void AddPriority(float delta, FollowerOrder.Reason reason)
        {
            priority += delta;
            if (reason == FollowerOrder.Reason.Commandment)
            {
                priorityByCommandment += delta;
            }

            AddReason(reason, Mathf.Abs(delta));
        }

        /// <summary>
        /// Counts as a Commandment reason and records the foundation as one that touched the task.
        /// </summary>
        public void AddPriority(float delta, CommandmentFoundation foundation)
        {
            AddPriority(delta, FollowerOrder.Reason.Commandment);
            affectedBy.Add(foundation);
        }

        /// <summary>
        /// Adds to an existing word's priority or starts it at delta; for example, deltas of 0.5
        /// and -0.2 leave 0.3.
        /// </summary>
        public void AddTargetPriority(Word target, float delta, CommandmentFoundation foundation)
        {
            float priority;
            if (targetPriorities.TryGetValue(target, out priority))
            {
                targetPriorities[target] = priority + delta;
            }
            else
            {
                targetPriorities.Add(target, delta);
            }
            affectedBy.Add(foundation);
        }

        public void AddTargetPriority(Word target, float delta)
        {
            float priority;
            if (targetPriorities.TryGetValue(target, out priority))
            {
                targetPriorities[target] = priority + delta;
            }
            else
            {
                targetPriorities.Add(target, delta);
            }
        }

        public float GetTargetPriority(Word target)
        {
            if (targetPriorities.ContainsKey(target))
                return targetPriorities[target];
            return 0f;
        }

        /// <summary>
        /// Only values above zero count. On a tie the word met first while enumerating stays, and
        /// with no positive value the result is Unassigned.
        /// </summary>
        public Word GetHighestPriorityTarget()
        {
            Word bestTarget = Word.Unassigned;

            float highestValue = 0f;
            foreach(var pair in targetPriorities)
            {
                var value = GetTargetPriority(pair.Key);
                if(value > highestValue)
                {
                    bestTarget = pair.Key;
                    highestValue = value;
                }
            }

            return bestTarget;
        }


        /// <summary>
        /// Each word gets 0.1 added to whatever it had, so words with no other priority end up just
        /// above zero.
        /// </summary>
        public void AddSmallPrioToFriendlyAnimals()
        {
            foreach (var word in WordHelper.FriendlyAnimals)
            {
                AddTargetPriority(word, 0.1f);
            }
        }

        public void AddSmallPrioToDangerousAnimals()
        {
            foreach (var word in WordHelper.DangerousAnimals)
            {
                AddTargetPriority(word, 0.1f);
            }
        }

        public void AddSmallPrioToAllAnimals()
        {
            AddSmallPrioToFriendlyAnimals();
            AddSmallPrioToDangerousAnimals();
        }

        public void AddSmallPrioToAllFollowerAges()
        {
            foreach (var word in WordHelper.FollowerAges)
            {
                AddTargetPriority(word, 0.1f);
            }
        }

        public void AddSmallPrioToStandardBiomes()
        {
            foreach (var word in WordHelper.StandardBiomes)
            {
                AddTargetPriority(word, 0.1f);
            }
        }


        private void AddReason(FollowerOrder.Reason reason, float priority)
        {
            if (reasons.ContainsKey(reason))
            {
                reasons[reason] += priority;
            }
            else
            {
                reasons.Add(reason, priority);
            }
        }

        /// <summary>
        /// No reasons give Default. Weights are sums of absolute deltas and so never negative;
        /// Count comes back only when every weight is zero, and OrderBuilder's GetReason turns that
        /// into Default.
        /// </summary>
        public FollowerOrder.Reason GetHighestReason()
        {
            if (reasons.Count == 0)
                return FollowerOrder.Reason.Default;

            var highestReason = FollowerOrder.Reason.Count;
            for (int i = 0; i < (int)FollowerOrder.Reason.Count; i++)
            {
                if (!reasons.ContainsKey((FollowerOrder.Reason)i))
                    continue;
                // The comparison is strict, so on equal weights the lower reason value stays.
                if (reasons[(FollowerOrder.Reason)i] > (reasons.ContainsKey(highestReason) ? reasons[highestReason] : 0))
                {
                    highestReason = (FollowerOrder.Reason)i;
                }
            }

            return highestReason;
        }
    }
}
