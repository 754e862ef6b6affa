/*
 * Starts a follower's fight with an animal and reports the result at once. Begin fails if the
 * target is null or destroyed. An animal set to fight back plays a fight sequence that gets the
 * negated success flag, while any other animal flees only when the fight is meant to fail. Begin
 * returns Success right away, so no time passes within this action.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class FollowerFightAnimal : FollowerAction
    {
        [ProtoMember(1)] public Animal target;
        /// <summary>
        /// The planned outcome, set by Set with a default of true; Begin passes it on rather than
        /// working it out.
        /// </summary>
        [ProtoMember(2)] public bool success;

        public FollowerFightAnimal() : base() {}

        override public FollowerActionType Type {
            get { return FollowerActionType.FollowerKillAnimal; }
        }

        override public void OnClear()
        {
            this.target = null;
        }

        public FollowerFightAnimal Set
            (bool skipIfFailure = false
            , bool success = true
            , Animal target = null
            ) {
            this.skipIfFailure = skipIfFailure;
            this.success = success;
            this.target = target;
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
            if (!this.target) {
                return Status.Failure;
            }

            if (this.target.aValues.fightWhenAttackedByFollower) {
                // Example: with success false, the third argument is true.
                this.target.PlayFightSequenceVsFollower(this.follower, false, !this.success);
            } else if (!this.success) {
                // When success is true, an animal that does not fight back gets no call here.
                this.target.FleeFromAttacker(follower);
            }

            return Status.Success;
        }

        override public object GetTargetObject() { return this.target; }
        override public ITarget GetTarget() { return this.target; }
    }
}
