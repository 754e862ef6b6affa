/*
 * Runs a follower tending a fish school as a timed action. Begin fails without a live school,
 * launches the follower's boat if the animation has one and records fishing words and the fishing
 * counter. Update feeds the school on every tick, including the last, and returns Success once the
 * time runs out. End hands the remaining time back to the school, but only when Set was given a
 * positive plannedChange.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class FeedFish : FollowerAction
    {
        [ProtoMember(1)] public FishSchool target;
        /// <summary>
        /// Only End reads this, and only to test whether it is above zero; its size is not used
        /// here.
        /// </summary>
        [ProtoMember(2)] public float plannedChange;

        public FeedFish() : base() {}

        public override FollowerActionType Type {
            get { return FollowerActionType.FeedFish; }
        }

        public override void OnClear()
        {
            this.target = null;
        }

        public static Predicate<FishSchool> isValidTarget
            = new Predicate<FishSchool>(IsValidTarget);
        public static bool IsValidTarget(FishSchool target)
        {
            // Any non-null school counts as valid, both for starting and for continuing.
            return target != null;
        }

        public static Predicate<FishSchool> isValidStartTarget
            = new Predicate<FishSchool>(IsValidStartTarget);
        public static bool IsValidStartTarget(FishSchool target)
        {
            return IsValidTarget(target);
        }

        public FeedFish Set
            (bool skipIfFailure = false
            ,float plannedChange = 0f
            ,FishSchool target = null
            ) {
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.plannedChange = plannedChange;
            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            // The boolean test catches a school that is null or already destroyed, so such a
            // school is saved as null.
            if (!this.target)
            {
                this.target = null;
            }
        }

        override protected Status Begin() {
            // The boolean test also catches a destroyed school, which the null check alone in
            // IsValidTarget would not.
            if (!this.target || !IsValidTarget(this.target)) {
                return Status.Failure;
            }

            if (follower.followerAnimation && follower.followerAnimation.HasBoat) {
                this.follower.followerAnimation.ActivateBoat(true);
            }

            var assoc = AssociationList.Instance;
            assoc.AddBaseWord(Word.Fish);
            assoc.AddBaseWord(Word.Ocean);
            assoc.AddBaseWord(Word.Coast);
            assoc.AddActionCount(AssociationList.ActionCounter.Fishing);
            return Status.Running;
        }

        override public Status Update() {
            // Check for target
            if (this.target == null || !IsValidTarget(target)) {
                return Status.Failure;
            }

            var animation = this.follower.followerAnimation;
            if (animation) {
                animation.LookToPoint(target.transform.position);
                animation.Special1();
            }

            // Feeding happens before the time check, so the tick that uses up the time still feeds
            // the school.
            this.target.FeedFish();

            // Check for time
            if (UpdateTimeUnits()) {
                return Status.Running;
            } else {
                // The animation is stopped only when present.
                if (animation) {
                    animation.Stop();
                }
                return Status.Success;
            }
        }

        override protected void End()
        {
            if (this.plannedChange > 0f)
            {
                // Hands back whatever time units remain when the action ends.
                this.target.ReturnReservedTime(TimeUnits);
            }
        }

        override public object GetTargetObject() { return this.target; }
        override public ITarget GetTarget() { return this.target; }
    }
}
