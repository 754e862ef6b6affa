/*
 * Runs a follower fishing at sea, spending metal once at the start and catching food on each tick.
 * Begin needs a school that can be fished from; it registers the use, resets the per-run counters
 * and spends the metal cost, which callers can get from GetMetalCost. Update catches fish while
 * the school has any. It stops early with Success once the follower's food equals the storage
 * maximum, and otherwise runs until the time is used up. The reservedTimeReturned flag keeps End
 * from giving back time that the early stop already returned.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class FishAtSea : FollowerAction
    {
        [ProtoMember(1)] public FishSchool target;
        [ProtoMember(2)] public float metalCost;
        /// <summary>
        /// The float catch summed over this run; Begin resets it, and it only decides whether the
        /// success animation plays.
        /// </summary>
        [ProtoMember(3)] public float gatheredFood;
        /// <summary>
        /// Not serialized; Begin and OnClear reset it, and it is set only on the early stop when
        /// food storage is full.
        /// </summary>
        private bool reservedTimeReturned;

        public FishAtSea() : base() {}

        public override FollowerActionType Type {
            get { return FollowerActionType.FishAtSea; }
        }

        public override void OnClear()
        {
            this.target = null;
            this.reservedTimeReturned = false;
        }

        public static Predicate<FishSchool> isValidTarget
            = new Predicate<FishSchool>(IsValidTarget);
        public static bool IsValidTarget(FishSchool target)
        {
            return target != null
                && target.CanBeFishedFrom;
        }

        public static Predicate<FishSchool> isValidStartTarget
            = new Predicate<FishSchool>(IsValidStartTarget);
        public static bool IsValidStartTarget(FishSchool target)
        {
            return IsValidTarget(target);
        }

        public static float GetMetalCost(Follower follower, float metalAvailable)
        {
            var values = Values.follower;
            var cost = 0f;

            // Metal at or above the abundance level uses the abundance cost, at or above the
            // satisfied level the satisfied cost, and otherwise 0.
            if (metalAvailable >= follower.metalsAbundanceLevel) {
                cost = values.huntMetalCostAbundance;
            } else if (metalAvailable >= follower.metalsSatisfiedLevel) {
                cost = values.huntMetalCostSatisfied;
            }
            // The cost is raised to at least huntMetalCost and capped at the metal available.
            // Example: an abundance cost of 5, a minimum of 2 and 3 metal available give 3; a tier
            // cost of 0 with 4 available gives 2.
            cost = Mathf.Clamp(cost, values.huntMetalCost, metalAvailable);

            return cost;
        }

        public FishAtSea Set
            (bool skipIfFailure = false
            ,FishSchool target = null
            ,float metalCost = 0f
            ) {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.metalCost = metalCost;
            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (!this.target)
            {
                this.target = null;
            }
        }

        override protected Status Begin() {
            if (!this.target || !this.target.CanBeFishedFrom) {
                return Status.Failure;
            }

            target.RegisterUse();
            gatheredFood = 0f;
            reservedTimeReturned = false;

            // The metal is spent up front, whether or not anything is caught.
            follower.SpendResource(Resource.Metal, metalCost, true, "HUNTING SPEAR", 1f, false);

            if (follower.followerAnimation && follower.followerAnimation.HasBoat) {
                this.follower.followerAnimation.ActivateBoat(true);
            }

            // A zero-amount gain labelled FISHING; the catch is added per tick in Update.
            follower.AddResource(Resource.Food, 0f, true, "FISHING", 1f, false);

            var assoc = AssociationList.Instance;
            assoc.AddBaseWord(Word.Fish);
            assoc.AddBaseWord(Word.Ocean);
            assoc.AddBaseWord(Word.Coast);
            assoc.AddActionCount(AssociationList.ActionCounter.Fishing);
            return Status.Running;
        }

        override protected void End()
        {
            if (this.TimeUnits > 0 && !this.reservedTimeReturned) {
                this.target.ReturnReservedTime(this.TimeUnits);
            }
        }

        override public Status Update() {
            // Check for target
            if (this.target == null || !this.target.CanBeFishedFrom) {
                return Status.Failure;
            }

            var animation = this.follower.followerAnimation;
            if (animation) {
                animation.LookToPoint(target.transform.position);
                animation.Work();
            }

            // Check for fish
            if (target.HasFish) {
                var rec = target.CatchFish(follower);
                // The follower gets the full float catch, while the events and statistics below
                // receive it truncated to an int.
                follower.AddResource(Resource.Food, rec, true, string.Empty, 1f, true);
                gatheredFood += rec;
                EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Fish, (int)rec));
                EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Food, (int)rec));
                Statistics.GetInstance().OnFoodCollected(FoodCollectorType.Fisherman, (int)rec);
            }

            // If full, stop
            if (follower.food == Values.storage.foodMax) {
                // This check needs food to equal the storage maximum exactly. The remaining time
                // goes back to the school at once, and the flag stops End from returning it again.
                this.target.ReturnReservedTime(this.TimeUnits);
                this.reservedTimeReturned = true;
                PlayFoodSuccessAnimation();
                return Status.Success;
            }

            // Check for time
            if (UpdateTimeUnits()) {
                return Status.Running;
            } else {
                PlayFoodSuccessAnimation();
                return Status.Success;
            }
        }

        void PlayFoodSuccessAnimation() {
            var animation = this.follower.followerAnimation;
            // The success animation plays only if something was caught in this run, on either
            // success path.
            if (this.gatheredFood > 0f && animation) {
                animation.Success();
            }
        }

        override public object GetTargetObject() { return this.target; }

        public static float GetFoodPerUpdateByFollowerSkill(Follower follower) {
            var values = IslandFishManager.values;
            // Metal per follower below lowSkillMetal gives the low amount, and above
            // highSkillMetal gives the high amount. Anything in between, both ends included, gives
            // the medium amount. Example: limits of 1 and 3 with exactly 3 metal per follower give
            // the medium amount.
            return (follower.homeCity.cProps.storage.GetMetalsPerFollower() < values.lowSkillMetal)
                ? values.lowSkillFishAmount
                : (follower.homeCity.cProps.storage.GetMetalsPerFollower() > values.highSkillMetal)
                    ? values.highSkillFishAmount
                    : values.mediumSkillFishAmount;
        }

        override public ITarget GetTarget() { return this.target; }
    }
}
