namespace Sylatro.Actions
{
    using System;
    using Action = Sylatro.Action;
    using Pathfinding;
    using ProtoBuf;
    using UnityEngine;
    using Smooth.Pools;
    using Smooth.Algebraics;

    [ProtoContract(AsReferenceDefault = true)]
    public class AnimalAnimate : AnimalAction
    {
        [ProtoMember(1)]
        ITarget target;

        [ProtoMember(2)]
        Animation animation;

        [ProtoMember(3)]
        bool stopAtEnd;

        public AnimalAnimate() : base() { }

        /// <summary>
        /// timeUnitsAvailable seeds the counter, but Update ends the action on its first call
        /// however many units remain.
        /// </summary>
        public AnimalAnimate Set(Animation animation = Animation.None, bool skipIfFailure = false, int timeUnitsAvailable = 0, ITarget target = null,  bool stopAtEnd = true)
        {
            this.animation = animation;
            this.skipIfFailure = skipIfFailure;
            this.target = target;
            this.stopAtEnd = stopAtEnd;
            this.SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            this.target = null;
        }

        /// <summary>
        /// Fails straight away without a target, since the animal has to face the target's center
        /// tile.
        /// </summary>
        protected override Action.Status Begin()
        {
            if (target == null)
            {
                return Action.Status.Failure;
            }
            PlayAnimation();
            animal.animation.LookToPoint(target.centerTile.point);
            return Action.Status.Running;
        }

        void PlayAnimation()
        {
            // Only Attack plays an animation; None, or any other value, leaves the current
            // animation untouched.
            switch (animation)
            {
                case Animation.Attack: animal.animation.Attack(); break;
            }
        }

        /// <summary>
        /// Always finishes on the first update after Begin, spending at most one time unit.
        /// </summary>
        public override Action.Status Update()
        {
            if (target == null)
            {
                return Action.Status.Failure;
            }
            if (TimeUnits > 0)
            {
                ModifyTimeUnits(-1);
            }
            if (stopAtEnd)
                animal.animation.Stop();
            return Action.Status.Success;
        }

        public override ITarget GetTarget()
        {
            return target;
        }

        public enum Animation
        {
            None,
            Attack
        }
    }
}
