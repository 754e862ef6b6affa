/*
 * Runs a follower's part in a social rite: a timed animation facing a chosen point, then a lasting
 * rise in the follower's social activeness. Set records the home city, and both End and OnSkipped
 * take one participant off that city's count. Begin also opens the Social panel, records the
 * socialising word and action count, and reveals the Fellowship need when at least two
 * participants are present. That reveal is checked again in End.
 */
using System;
using UnityEngine;

namespace Sylatro.Actions
{
    [ProtoBuf.ProtoContract]
    public class SocialiseRite : FollowerAction
    {
        [ProtoBuf.ProtoMember(1)]
        private Vector3 targetPos;
        [ProtoBuf.ProtoMember(2)]
        private bool isTalking;
        [ProtoBuf.ProtoMember(3)]
        public float socialActivnessIncrease;
        /// <summary>
        /// Captured in Set so the participant count is decremented on the same city even if the
        /// follower's home city changes meanwhile.
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        private City city;

        public SocialiseRite() { }

        public override FollowerActionType Type => FollowerActionType.SocialiseRite;

        public override void OnClear() { }

        public SocialiseRite Set(
        Follower follower,
        bool skipIfFailure = false,
        Vector3 targetPos = default(Vector3),
        bool isTalking = false)
        {
            this.skipIfFailure = skipIfFailure;
            this.targetPos = targetPos;
            this.isTalking = isTalking;
            city = follower.homeCity;
            return this;
        }

        protected override Status Begin()
        {
            FollowerAnimation animation = follower.followerAnimation;
            if (animation)
            {
                // Talking plays the Build animation. Otherwise a coin flip picks Work or Looping,
                // so participants do not all animate alike.
                if (isTalking)
                {
                    animation.Build();
                }
                else if (UnityEngine.Random.value < 0.5f)
                {
                    animation.Work();
                }
                else
                {
                    animation.Looping();
                }

                animation.LookToPoint(targetPos);
            }

            // Computed at Begin and only applied in End, so the city's social trait adjustment is
            // read once per rite.
            socialActivnessIncrease = Values.follower.socialActivenessSocialisingIncrease + follower.homeCity.TraitBonuses.SocialAmountAdjust;

            InformationPanel.instance.Open("Social", false);
            AssociationList associationList = AssociationList.Instance;
            associationList.AddBaseWord(Word.Socialise);
            associationList.AddActionCount(AssociationList.ActionCounter.Socialising);
            if (follower.homeCity.socialRiteParticipants >= 2)
            {
                follower.homeCity.cProps.cityTraits.TriggerReveal(Need.Fellowship);
            }

            return Status.Running;
        }

        protected override void End()
        {
            follower.socialActiveness += socialActivnessIncrease;

            FollowerAnimation animation = follower.followerAnimation;
            if (animation)
            {
                animation.Stop();
            }

            if (follower.homeCity.socialRiteParticipants >= 2)
            {
                follower.homeCity.cProps.cityTraits.TriggerReveal(Need.Fellowship);
            }
            
            // Each rite ends in End or OnSkipped, and each path removes one participant.
            city.socialRiteParticipants--;
        }

        protected override void OnSkipped() { city.socialRiteParticipants--; }

        /// <summary>
        /// Runs while time units remain, then succeeds, which triggers End.
        /// </summary>
        public override Status Update() => UpdateTimeUnits() ? Status.Running : Status.Success;

        public override ITarget GetTarget() => null;
    }
}
