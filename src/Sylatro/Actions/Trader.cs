/*
 * Plays a trader follower's timed Work animation while facing a target, then stops. It shows a
 * success animation if flagged, and records the bought resource on an attached trade cow. The
 * cow's CowDetails component is not serialized. It is looked up from the serialized SimpleFollower
 * both in Set and after deserialization.
 */
using UnityEngine;
namespace Sylatro.Actions {
    [ProtoBuf.ProtoContract]
    public class Trader : SimpleFollowerAction
    {
        [ProtoBuf.ProtoMember(1)]
        private bool success;
        [ProtoBuf.ProtoMember(2)]
        private ITarget target;
        [ProtoBuf.ProtoMember(5)]
        private SimpleFollower tradeCowSF;
        /// <summary>
        /// Not serialized, so it is rebuilt from tradeCowSF in Set and OnDeserialized.
        /// </summary>
        private CowDetails tradeCow;
        [ProtoBuf.ProtoMember(4)]
        private TradeDeal tradeDeal;

        public Trader() { }

        public override SimpleFollowerActionType Type => SimpleFollowerActionType.Trader;

        public Trader Set(
        bool success = false,
        ITarget target = null,
        int timeUnitsAvailable = 0,
        bool skipIfFailure = false,
        SimpleFollower tradeCow = null,
        TradeDeal tradeDeal = null)
        {
            this.success = success;
            this.target = target;
            this.skipIfFailure = skipIfFailure;
            tradeCowSF = tradeCow;
            if (tradeCowSF)
            {
                this.tradeCow = tradeCowSF.GetComponentInChildren<CowDetails>();
            }
            else
            {
                this.tradeCow = null;
            }
            this.tradeDeal = tradeDeal;
            
            SetTimeUnits(timeUnitsAvailable);
            return this;
        }

        public override void OnClear()
        {
            target = null;
            tradeCow = null;
            tradeDeal = null;
        }

        [ProtoBuf.ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (target == null)
                target = null;
        }
        public override void OnDeserialized(Order order, Agent agent)
        {
            base.OnDeserialized(order, agent);
            // Restores the cow component lost by serialization before Update may need it.
            if (tradeCowSF) {
                tradeCow = tradeCowSF.GetComponentInChildren<CowDetails>();   
            }
        }
        protected override Status Begin()
        {
            simpleFollower.followerAnimation.Work();
            return Status.Running;
        }

        /// <summary>
        /// While time units remain, the follower keeps facing the target and working. When they run
        /// out, the animation stops, Success plays only if the success flag is set, and the cow
        /// receives the deal's bought resource only when both the cow and the deal are set.
        /// </summary>
        public override Status Update()
        {
            FollowerAnimation simpleFollowerAnimation = simpleFollower.followerAnimation;

            if (UpdateTimeUnits())
            {
                if (target != null) simpleFollowerAnimation.LookToPoint(target.centerTile.point);
                simpleFollowerAnimation.Work();
                return Status.Running;
            }

            simpleFollowerAnimation.Stop();

            if (success) simpleFollowerAnimation.Success();
            if (tradeCow != null && tradeDeal != null) {
                tradeCow.SetCowTradeDetail(tradeDeal.resourceBought);
            }
            return Status.Success;
        }
        /// <summary>
        /// Exposes the target as an object while GetTarget reports none.
        /// </summary>
        public override object GetTargetObject() => target;
        public override ITarget GetTarget() => null;
    }
}
