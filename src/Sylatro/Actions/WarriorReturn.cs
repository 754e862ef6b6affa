/*
 * Refreshes one warrior in a city: Begin finds the first of the city's followers that cannot
 * currently send a warrior and calls InstantRefreshWarrior on it. It fails only when no city is
 * set. It succeeds even when no follower needed refreshing.
 */
namespace Sylatro.Actions
{
    [ProtoBuf.ProtoContract]
    public class WarriorReturn : SimpleFollowerAction
    {
        [ProtoBuf.ProtoMember(1)]
        private City city;

        public WarriorReturn() { }

        public override SimpleFollowerActionType Type => SimpleFollowerActionType.WarriorReturn;

        public WarriorReturn Set(City city, bool skipIfFailure = false)
        {
            this.city = city;
            this.skipIfFailure = skipIfFailure;
            return this;
        }

        public override void OnClear() { city = null; }

        [ProtoBuf.ProtoBeforeSerialization]
        private void OnSerialize()
        {
            if (city == null)
                city = null;
        }

        protected override Status Begin()
        {
            if (city == null)
            {
                return Status.Failure;
            }

            // break limits each run of this action to one refreshed follower, the first in the
            // city's list order.
            foreach (Follower follower in city.followers)
            {
                if (!follower.CanSendWarrior)
                {
                    follower.InstantRefreshWarrior();
                    break;
                }
            }
            return Status.Success;
        }

        public override object GetTargetObject() => city;
        public override ITarget GetTarget() => city;
    }
}
