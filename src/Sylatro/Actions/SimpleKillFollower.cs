/*
 * Has a simple follower kill a target follower of a given city with a chosen cause of death. Begin
 * fails when the target is missing or no longer belongs to the target city; otherwise it plays the
 * work animation. The kill happens only when the time units run out.
 */
using ProtoBuf;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class SimpleKillFollower : SimpleFollowerAction
    {
        public override SimpleFollowerActionType Type => SimpleFollowerActionType.SimpleKillFollower;

        [ProtoMember(1)] public Follower target = default;
        /// <summary>
        /// The city the target must still belong to when the action begins; a target that has
        /// changed city makes Begin fail.
        /// </summary>
        [ProtoMember(2)] public City targetCity = default;
        [ProtoMember(3)] public CauseOfDeath causeOfDeath = default;

        public override void OnClear()
        {
            target = null;
        }

        public SimpleKillFollower Set(bool skipIfFailure = false, City targetCity = null, Follower target = null, CauseOfDeath causeOfDeath = CauseOfDeath.KilledByFollower)
        {
            this.skipIfFailure = skipIfFailure;
            this.targetCity = targetCity;
            this.target = target;
            this.causeOfDeath = causeOfDeath;

            return this;
        }

        [ProtoBeforeSerialization]
        private void OnSerialize() { if (!target) target = null; }

        protected override Status Begin()
        {
            if (target == null || target.homeCity != targetCity)
                return Status.Failure;

            var animation = simpleFollower.followerAnimation;
            if (animation)
                animation.Work();

            return Status.Running;
        }

        public override Status Update()
        {
            if (UpdateTimeUnits())
                return Status.Running;
            else
            {
                // Kill runs only once the time units run out, and only on a target that still
                // lives: one that died meanwhile of another cause counts as done, not killed twice.
                if (target.IsAlive)
                    target.Kill(causeOfDeath, null);
                return Status.Success;
            }
        }

        public override object GetTargetObject()
        {
            return target;
        }

        public override ITarget GetTarget()
        {
            return target;
        }
    }
}
