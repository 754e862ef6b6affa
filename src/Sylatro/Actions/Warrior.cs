/*
 * Plays one chosen combat animation on a simple follower for a time budget. It keeps the follower
 * facing an optional target until the time units run out. End optionally stops the animation and
 * clears the look target.
 */
using UnityEngine;
namespace Sylatro.Actions
{
    [ProtoBuf.ProtoContract]
    public class Warrior : SimpleFollowerAction
    {
        /// <summary>
        /// Picks the animation: PlayAnimation maps each value to one FollowerAnimation call.
        /// </summary>
        public enum Animation
        {
            Attack,
            Defend,
            Charge,
            Victory,
            ShieldBang,
            Taunt,
            Stomp,
            Threaten
        }

        [ProtoBuf.ProtoMember(1)]
        private Animation animation;
        [ProtoBuf.ProtoMember(2)]
        private ITarget target;
        [ProtoBuf.ProtoMember(3)]
        private bool stopAtEnd;

        public Warrior() { }

        public override SimpleFollowerActionType Type => SimpleFollowerActionType.Warrior;

        public Warrior Set(
            Animation animation = Animation.Attack,
            ITarget target = null,
            int timeUnitsAvailable = 0,
            bool skipIfFailure = false,
            bool stopAtEnd = true)
        {
            this.animation = animation;
            this.target = target;
            this.skipIfFailure = skipIfFailure;
            this.stopAtEnd = stopAtEnd;
            SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear() { target = null; }

        [ProtoBuf.ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (target == null)
                target = null;
        }

        /// <summary>
        /// Does nothing if the follower has no animation component, so a warrior without one still
        /// runs its timer.
        /// </summary>
        private void PlayAnimation()
        {
            FollowerAnimation follwerAnimation = simpleFollower.followerAnimation;
            if (follwerAnimation)
            {
                switch (animation)
                {
                    case Animation.Attack:
                        follwerAnimation.Work();
                        break;
                    case Animation.Defend:
                        follwerAnimation.Build();
                        break;
                    case Animation.ShieldBang:
                        follwerAnimation.Special1();
                        break;
                    case Animation.Taunt:
                        follwerAnimation.Special2();
                        break;
                    case Animation.Stomp:
                        follwerAnimation.Special3();
                        break;
                    case Animation.Threaten:
                        follwerAnimation.Special4();
                        break;
                    case Animation.Charge:
                        follwerAnimation.Looping();
                        break;
                    case Animation.Victory:
                        follwerAnimation.Victory();
                        break;
                }
            }
        }

        /// <summary>
        /// The animation starts once here; Update only refreshes the look direction.
        /// </summary>
        protected override Status Begin()
        {
            PlayAnimation();
            return Status.Running;
        }

        protected override void End()
        {
            // stopAtEnd false leaves the animation playing into the next action.
            if (stopAtEnd) simpleFollower.followerAnimation.Stop();
            if (target != null) simpleFollower.followerAnimation.RemoveLookTarget();
        }

        /// <summary>
        /// Runs while time units remain and succeeds once they are spent.
        /// </summary>
        public override Status Update()
        {
            if (UpdateTimeUnits())
            {
                if (target != null) simpleFollower.followerAnimation.LookToPoint(target.centerTile.point);
                return Status.Running;
            }

            return Status.Success;
        }

        public override object GetTargetObject() => target;

        public override ITarget GetTarget() => target;
    }
}
