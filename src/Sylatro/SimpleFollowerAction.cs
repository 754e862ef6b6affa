/*
 * Provides the base for simple follower actions. It keeps a typed reference to the acting
 * SimpleFollower, taken from the agent's Walkable on Init and after deserialization and dropped on
 * Clear. Unlike FollowerAction, it sets no time budget and applies no need changes. Each
 * ProtoInclude tag ties one subclass to its number in saved data.
 */
using System;
using Smooth.Algebraics;
using Smooth.Pools;
using UnityEngine;
using ProtoBuf;

namespace Sylatro
{
    /// <summary>
    /// Base class for all actions performed by simple followers
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(Actions.Diplomat))]
    [ProtoInclude(11, typeof(Actions.Distribute))]
    [ProtoInclude(12, typeof(Actions.Priest))]
    [ProtoInclude(13, typeof(Actions.Trader))]
    [ProtoInclude(14, typeof(Actions.TradeRouteCompleted))]
    [ProtoInclude(15, typeof(Actions.Warrior))]
    [ProtoInclude(16, typeof(Actions.SimpleKillFollower))]
    [ProtoInclude(17, typeof(Actions.RaidCity))]
    [ProtoInclude(18, typeof(Actions.WarriorReturn))]
    [ProtoInclude(19, typeof(Actions.Heckle))]
    [ProtoInclude(20, typeof(Actions.DiplomatCleanup))]
    [ProtoInclude(21, typeof(Actions.DeliverChild))]
    public abstract class SimpleFollowerAction : Action
    {
        protected SimpleFollower simpleFollower;

        /// <summary>
        /// Declared by each subclass; nothing in this base class reads it.
        /// </summary>
        public abstract SimpleFollowerActionType Type { get; }

        protected SimpleFollowerAction() { }

        public override void OnDeserialized(Order order, Agent agent)
        {
            simpleFollower = (SimpleFollower)agent.Walkable;
            base.OnDeserialized(order, agent);
        }

        public override Status Init(Status lastStatus, Order order, Agent agent)
        {
            try
            {
                // On a failed cast, the error is logged and simpleFollower is not assigned, but
                // the base Init still runs.
                simpleFollower = (SimpleFollower)agent.Walkable;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("Error in action {0}: {1} (Agent of {2}: Tried converting IWalkable to type SimpleFollower", GetType(), e.Message, agent.gameObject), agent.gameObject);
            }
            return base.Init(lastStatus, order, agent);
        }

        public override void Clear()
        {
            simpleFollower = null;
            base.Clear();
        }
    }
}
