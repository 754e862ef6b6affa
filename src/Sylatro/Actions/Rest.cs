/*
 * Restores a follower's stamina at its home hut, with the stamina gained and the time needed
 * scaled by the follower's stamina efficiency. Begin moves the follower to the hut tile and then
 * calls the base Begin. Each Update adds the per-unit stamina until current stamina reaches the
 * efficiency-scaled maximum. An active Immortal festival of tier one or higher fills stamina at
 * once and ends the rest.
 */
using ProtoBuf;
using UnityEngine;
using System;

namespace Sylatro.Actions
{
    [ProtoContract(AsReferenceDefault = true)]
    public class Rest : FollowerAction
    {
        public override FollowerActionType Type => FollowerActionType.Rest;

        // Is Called by UnityTimeline
        public override float TotalStaminaModification => base.TotalStaminaModification * Values.follower.FollowerStaminaEfficiency(follower);
        /// <summary>
        /// The time is divided by efficiency and rounded: 10 base units at an efficiency of 0.75
        /// gives 13.33, which rounds to 13.
        /// </summary>
        public override int TimeUnitsRequired => Mathf.RoundToInt(base.TimeUnitsRequired / Values.follower.FollowerStaminaEfficiency(follower));

        public override void OnClear()
        {

        }

        //Is called by UnityTimeline
        public Rest Set(Follower follower, bool skipIfFailure = false)
        {
            // Assigns the follower directly, since the stamina overrides above read it.
            this.follower = follower;
            this.skipIfFailure = skipIfFailure;
            return this;
        }

        protected override Status Begin()
        {
            //teleport you to your home hut
            follower.centerTile = follower.homeHut.centerTile;

            //try to update immediately:
            return base.Begin();
        }

        public override Status Update()
        {
            if (this.follower.homeCity.CheckFestivalMinTier(MonumentType.TheImmortal, MonumentTier.One) == true)
            {
                this.FollowerAgent.SetCurrentStamina(FollowerAgent.MaxStamina);
                return Status.Success;
            }

            // The cap is scaled too: with a maximum of 100 at an efficiency of 0.8, stamina stops
            // rising once it reaches 80.
            if (this.follower.CurrentStamina < this.follower.MaxStamina * Values.follower.FollowerStaminaEfficiency(follower))
            {
                FollowerAgent.ModifyCurrentStamina(this.StaminaModificationPerTimeUnit);
                return Status.Running;
            }
            return Status.Success;
        }

        public override ITarget GetTarget()
        {
            return null;
        }
    }
}
