/*
 * Runs a follower's part in a city rite that raises fertility and can lead to a birth. The city's
 * riteParticipants count sets partner bonuses and the Fellowship reward; End and OnSkipped each
 * decrement it. Begin fails when the follower already has the maximum number of children. Each
 * Update plays the work animation and adds fertility until it reaches fertilityPop, which raises
 * Offspring and signals a birth if room and food allow. The action succeeds when fertility pops or
 * time units run out.
 */
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class Rite : FollowerAction
    {

        public override FollowerActionType Type => FollowerActionType.Rite;

        // Note: homecity is sadly used for calculations, but can kill follower if not set
        // that is... until FollowerCounter is also fixed
        [ProtoMember(1)] private City homeCity;

        public override void OnClear()
        {
            homeCity = null;
        }

        //used by unityTimeline
        public Rite Set(Follower follower, bool skipIfFailure = false)
        {
            // Taken from the follower when Set runs, or null without one; Begin reads it again
            // from the follower.
            homeCity = follower == null ? null : follower.homeCity;
            this.skipIfFailure = skipIfFailure;
            return this;
        }

        protected override Status Begin()
        {
            homeCity = follower.homeCity;
            if (follower.children.Count == follower.MaxChildrenCount)
                return Status.Failure;

            // With at least two participants, the Fellowship trait reveal triggers both here and
            // in End.
            if (follower.homeCity.riteParticipants >= 2)
                follower.homeCity.cProps.cityTraits.TriggerReveal(Need.Fellowship);

            return Status.Running;
        }

        protected override void End()
        {
            if (follower.homeCity.riteParticipants >= 2)
            {
                follower.homeCity.cProps.cityTraits.TriggerReveal(Need.Fellowship);

                // The actions multiplier is further scaled by the no-commandment multiplier only
                // for a FollowerOrder not affected by a commandment. Any other order keeps the
                // unscaled value, unlike Praise.
                float modifier = 1f * Values.follower.actionsNeedsMultiplier;
                var followerOrder = order as FollowerOrder;
                if (followerOrder != null && followerOrder.IsAffectedByCommandment == false)
                    modifier *= Values.follower.noCmdsNeedsMultiplier;

                follower.ModifyNeed(Need.Fellowship, modifier);
            }

            follower.homeCity.riteParticipants--;
        }

        public override Status Update()
        {
            if (UpdateTimeUnits() == false)
                return Status.Success;

                // Checked again on every update, so the rite fails as soon as the child limit is
                // reached.
                if (follower.children.Count == follower.MaxChildrenCount)
                    return Status.Failure;

                //show animation
                var animation = follower.followerAnimation;
                if (animation)
                    animation.Work();

                FollowerValues values = Values.follower;

                int partners = follower.homeCity.riteParticipants;

                //performing the rite increases the follower's fertility
                float punksFertility = follower.homeCity.TraitBonuses.BabyMakingSpeedAdjust;
                // The trait bonus for multiple partners applies only with more than one
                // participant.
                if (partners > 1)
                    punksFertility += follower.homeCity.TraitBonuses.BabyMakingSpeedAdjustMultiple;

                float festivalAdjust = 1;
                // Tiers 1 and 2 of The Fertile festival both give 1.5; tier 3 gives 2.
                if (homeCity.CheckFestival(MonumentType.TheFertile, 1.ToMonumentTier())
                    || homeCity.CheckFestival(MonumentType.TheFertile, 2.ToMonumentTier()))
                    festivalAdjust = 1.5f;
                else if (homeCity.CheckFestival(MonumentType.TheFertile, 3.ToMonumentTier()))
                    festivalAdjust = 2f;

                // Only the base and trait parts are scaled by the festival; partners and tech add
                // on top. Example: base 10, trait 2, festival 1.5, 3 participants at 5 each and
                // tech 1 give (10 + 2) × 1.5 + 2 × 5 + 1 = 29.
                follower.fertility += (values.fertilityBase + punksFertility) * (festivalAdjust) + (partners - 1) * values.fertilityPerPartner + TechTree.Bonuses.Fertility();



                //if the follower has 100% fertility, it's a sign that he's ready to get a baby!
                if (follower.fertility >= values.fertilityPop)
                {
                    float modifier = 1f * Values.follower.actionsNeedsMultiplier;
                    var followerOrder = order as FollowerOrder;
                    if (followerOrder != null && followerOrder.IsAffectedByCommandment == false)
                        modifier *= Values.follower.noCmdsNeedsMultiplier;

                    follower.ModifyNeed(Need.Offspring, modifier);

                    // A birth needs both a free child slot and at least foodRequiredBirth food.
                    if (follower.children.Count < follower.MaxChildrenCount && follower.food >= values.foodRequiredBirth)
                    {
                        //this signal has to be on the main thread
                        follower.SignalBirth();
                        return Status.Success;
                    }
                    else //cannot get a baby right now :(
                    {
                        //stay at 100% fertility:
                        follower.fertility = values.fertilityPop;
                        return Status.Success;
                    }

                }
                else
                {
                    return Status.Running;
                }
        }

        public override ITarget GetTarget()
        {
            return null;
        }

        /// <summary>
        /// A skipped rite decrements the participant count through the cached homeCity, then drops
        /// that reference.
        /// </summary>
        protected override void OnSkipped()
        {
            homeCity.riteParticipants--;
            homeCity = null;
        }
    }
}
