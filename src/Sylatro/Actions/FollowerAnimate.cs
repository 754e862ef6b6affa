/*
 * Plays one chosen follower animation for a number of time units given by the caller, optionally
 * turning toward a target. Set fixes the animation, the target, the time and whether to stop when
 * finished. Begin starts the animation once, and Update only counts down time while turning toward
 * the target. End stops the animation when stopAtEnd is set and clears the look target if one was
 * given. Every use of the animation component checks first that it exists, so a follower without
 * one just waits out the time.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class FollowerAnimate : GeneralFollowerAction
    {
        /// <summary>
        /// Saved actions hold this enum as a protobuf value, and the members are numbered
        /// implicitly from 0. Add new members only at the end, so that loaded saves keep their
        /// meaning.
        /// </summary>
        public enum Animation {
            Attack,
            WarriorDefend,
            WarriorSiege,
            WarriorShieldBang,
            WarriorTaunt,
            WarriorStomp,
            WarriorThreaten,
            Victory,
            Dance1,
            Dance2,
            Dance3,
            Dance4,
            Dance5
        }
        /// <summary>
        /// Not reset by OnClear; it keeps its value until the next Set.
        /// </summary>
        [ProtoMember(1)] private Animation animation;
        [ProtoMember(2)] private ITarget target;
        [ProtoMember(3)] private bool stopAtEnd;

        public FollowerAnimate() : base() {}

        public FollowerAnimate Set
            (FollowerAnimate.Animation animation = FollowerAnimate.Animation.Attack
            ,ITarget target = null
            ,int timeUnitsAvailable = 0
            ,bool skipIfFailure = false
            ,bool stopAtEnd = true
            ) {
            this.animation = animation;
            this.target = target;
            this.skipIfFailure = skipIfFailure;
            this.stopAtEnd = stopAtEnd;
            // The time comes straight from the caller; unlike the work actions, nothing here
            // derives or scales it.
            this.SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            this.target = null;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (this.target == null)
            {
                this.target = null;
            }
        }

        private void PlayAnimation() {
            var animation = this.follower.followerAnimation;
            if (animation) {
                // Several names map to differently named calls: Attack plays Work, WarriorDefend
                // plays Build and WarriorSiege plays Looping.
                switch (this.animation) {
                    case Animation.Attack:
                        animation.Work();
                        break;
                    case Animation.WarriorDefend:
                        animation.Build();
                        break;
                    case Animation.WarriorShieldBang:
                        animation.Special1();
                        break;
                    case Animation.WarriorTaunt:
                        animation.Special2();
                        break;
                    case Animation.WarriorStomp:
                        animation.Special3();
                        break;
                    case Animation.WarriorThreaten:
                        animation.Special4();
                        break;
                    case Animation.WarriorSiege:
                        animation.Looping();
                        break;
                    case Animation.Victory:
                        animation.Victory();
                        break;
                    case Animation.Dance1:
                        animation.Dance1();
                        break;
                    case Animation.Dance2:
                        animation.Dance2();
                        break;
                    case Animation.Dance3:
                        animation.Dance3();
                        break;
                    case Animation.Dance4:
                        animation.Dance4();
                        break;
                    case Animation.Dance5:
                        animation.Dance5();
                        break;
                    default:
                        // Nothing to do. Not an animated action
                        break;
                }
            }
        }

        override protected Action.Status Begin()
        {
            // Update never calls this again, so the animation runs from this single start.
            PlayAnimation();
            return Action.Status.Running;
        }

        override protected void End()
        {
            if (this.stopAtEnd && follower.followerAnimation)
            {
                // End checks the animation component first, like PlayAnimation.
                follower.followerAnimation.Stop();
            }

            // The look target is cleared only when one was given, matching the turning done in
            // Update.
            if (this.target != null && follower.followerAnimation)
            {
                follower.followerAnimation.RemoveLookTarget();
            }
        }

        public override Status Update()
        {
            if (this.UpdateTimeUnits())
            {
                if (this.target != null && follower.followerAnimation)
                {
                    // The target's centre tile is read on every tick, so a target that moves is
                    // followed.
                    follower.followerAnimation.LookToPoint(this.target.centerTile.point);
                }

                return Status.Running;
            } else
            {
                return Status.Success;
            }
        }

        override public object GetTargetObject() { return this.target; }
        override public ITarget GetTarget() { return this.target; }
    }
}
