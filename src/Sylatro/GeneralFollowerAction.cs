/*
 * Base for follower actions; it caches the agent's Walkable as an IFollower on Init or after
 * deserialization, and clears it along with the pooled action.
 */
using ProtoBuf;
using System;
namespace Sylatro
{
    [ProtoContract(ImplicitFields = ImplicitFields.None)]
    [ProtoInclude(10, typeof(Sylatro.Actions.DestroyFarm))]
    [ProtoInclude(11, typeof(Sylatro.Actions.DestroyMine))]
    [ProtoInclude(12, typeof(Sylatro.Actions.TravelAtSea))]
    [ProtoInclude(13, typeof(Sylatro.Actions.FollowerAnimate))]
    public abstract class GeneralFollowerAction : Action
    {
        public override void OnDeserialized(Order order, Agent agent)
        {
            // Unlike in Init, this cast is not caught, so an agent that is not a follower throws
            // during deserialization.
            follower = (IFollower)agent.Walkable;
            base.OnDeserialized(order, agent);
        }

        protected IFollower follower;

        public override Status Init(Status lastStatus, Order order, Agent agent)
        {
            try
            {
                // A failed cast is logged with the agent's object and Init still continues,
                // leaving follower at its prior value, which is null after Clear.
                follower = (IFollower)agent.Walkable;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("Error in action {0}: {1} (Agent of {2}: Tried converting IWalkable to type IFollower", GetType(), e.Message, agent.gameObject), agent.gameObject);
            }
            return base.Init(lastStatus, order, agent);
        }

        public override void Clear()
        {
            follower = null;
            base.Clear();
        }
    }
}
