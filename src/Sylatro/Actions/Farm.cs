/*
 * Runs a follower's work on a farm as a timed action that adds food on each tick. Begin rejects a
 * farm that is no longer a farm tile or has no crops, and hands any unused time back to it. Update
 * works the farm on every tick, including the last one, and fails early if the farm has been
 * razed. The workTimeReturned flag is shared by Begin, Update and End, so the remaining time goes
 * back to the farm at most once per run on any exit path.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class Farm : FollowerAction
    {
        [ProtoMember(1)] public global::Farm target;

        /// <summary>
        /// Not serialized; Begin resets it to false, and Begin and Update set it whenever they hand
        /// the remaining time back themselves.
        /// </summary>
        private bool workTimeReturned;

        public Farm() : base() {}

        public override FollowerActionType Type {
            get { return FollowerActionType.Farm; }
        }

        public override void OnClear()
        {
            this.target = null;
        }

        public static Predicate<global::Farm> isValidTarget
            = new Predicate<global::Farm>(IsValidTarget);
        public static bool IsValidTarget(global::Farm target)
        {
            // A farm whose crops are at zero is rejected, even if it still stands on a farm tile.
            return target != null
                && target.centerTile.type == Tile.Type.Farm
                && target.crops > 0;
        }

        public static Predicate<global::Farm> isValidStartTarget
            = new Predicate<global::Farm>(IsValidStartTarget);
        public static bool IsValidStartTarget(global::Farm target)
        {
            return IsValidTarget(target);
        }

        public Farm Set
            (bool skipIfFailure = false
            ,global::Farm target = null
            ) {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            return this;
        }

        override protected Status Begin() {
            this.workTimeReturned = false;
            if (!IsValidTarget(this.target)) {
                if (this.TimeUnits > 0 && this.target != null) {
                    this.target.ReturnWorkTime(this.TimeUnits);
                    this.workTimeReturned = true;
                }
                return Status.Failure;
            }

            // A zero-amount gain labelled FARMING; the real food is added on each tick by
            // WorkFarm.
            follower.AddResource(Resource.Food, 0f, true, "FARMING", 1f, false);

            AssociationList.Instance.AddBaseWord(Word.Farm);
            AssociationList.Instance.AddBaseWord(Word.Overfed);

            return Status.Running;
        }

        override protected void End() {
            if (this.target != null && this.TimeUnits > 0 && !this.workTimeReturned) {
                this.target.ReturnWorkTime(this.TimeUnits);
            }
        }

        public override Status Update() {
            var animation = this.follower.followerAnimation;
            if (animation) {
                animation.LookToPoint(target.centerTile.point);
                animation.Work();
            }

            // Check for time
            if (UpdateTimeUnits()) {
                // Check if target is still valid
                if (this.target != null && this.target.isRaized) {
                    // Immediately release timeunits
                    if (this.TimeUnits > 0) {
                        // The unused time is returned here, and the flag stops End from returning
                        // it a second time.
                        this.target.ReturnWorkTime(this.TimeUnits);
                        this.workTimeReturned = true;
                    }
                    return Status.Failure;
                }

                WorkFarm();

                return Status.Running;
            } else {
                // The final tick, when no time is left, still works the farm once before reporting
                // Success.
                WorkFarm();
                return Status.Success;
            }
        }

        void WorkFarm() {
            if (this.target == null) return;

            FollowerValues values = Values.follower;
            float traitFx = 1f;
            // Festival tiers are tested from 1 upward and the first match wins: tier 1 gives 1.25,
            // tier 2 gives 1.5, tier 3 gives 2, and no festival leaves 1.
            if (this.follower.homeCity.CheckFestival(MonumentType.TheSurge,
                MonumentTierExtensions.ToMonumentTier(1))) traitFx = 1.25f; else if
                (this.follower.homeCity.CheckFestival(MonumentType.TheSurge,
                MonumentTierExtensions.ToMonumentTier(2))) traitFx = 1.5f; else if
                (this.follower.homeCity.CheckFestival(MonumentType.TheSurge,
                MonumentTierExtensions.ToMonumentTier(3))) traitFx = 2f;
            this.target.Work();
            // Only the base rate is scaled by the festival factor. Example: a gain of 2 with a
            // factor of 1.5, plus 0.5 times granary level 2 and an adjustment of 0, gives 3 + 1 =
            // 4 food.
            float food = values.foodGainPerTimeUnit * traitFx
                + (values.foodGainPerExpertiseBonus
                * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Granary)
                + follower.homeCity.TraitBonuses.GatheredFoodAdjust);
            follower.AddResource(Resource.Food, food, true, string.Empty, 1f, true);
            // Events and statistics get the food truncated to an int, so 4.7 is reported as 4,
            // while the follower receives the full float.
            EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.FarmStuff, (int)food));
            EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Food, (int)food));
            Statistics.GetInstance().OnFoodCollected(FoodCollectorType.Farmer, (int)food);
        }

        override public ITarget GetTarget() { return this.target; }
    }
}
