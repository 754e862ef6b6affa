/*
 * Provides the base for follower actions. It keeps the acting Follower and sets each action's time
 * budget from tuning values keyed by its type. It spreads the action's stamina change evenly over
 * that budget and applies need changes when the action succeeds. Init casts the agent's Walkable
 * and then sets the time units before calling the base Init. UpdateTimeUnits is overridden so each
 * spent unit also changes the agent's stamina. Saved data depends on each ProtoInclude number
 * staying bound to its subclass.
 */
using System;
using System.Linq;
using Smooth.Algebraics;
using Smooth.Pools;
using ProtoBuf;

namespace Sylatro
{
    /// <summary>
    /// Base class for all actions performed by followers
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(Actions.BuildCity))]
    [ProtoInclude(11, typeof(Actions.BuildFarm))]
    [ProtoInclude(12, typeof(Actions.BuildMine))]
    [ProtoInclude(39, typeof(Actions.DestroyBerries))]
    [ProtoInclude(13, typeof(Actions.DestroyFish))]
    [ProtoInclude(14, typeof(Actions.DestroyFishInSchool))]
    [ProtoInclude(15, typeof(Actions.EatFollower))]
    [ProtoInclude(36, typeof(Actions.ErectMonument))]
    [ProtoInclude(16, typeof(Actions.Farm))]
    [ProtoInclude(17, typeof(Actions.FeedAnimal))]
    [ProtoInclude(18, typeof(Actions.FeedFish))]
    [ProtoInclude(19, typeof(Actions.FishAtSea))]
    [ProtoInclude(20, typeof(Actions.FollowerDecide))]
    [ProtoInclude(21, typeof(Actions.FollowerHunt))]
    [ProtoInclude(22, typeof(Actions.FollowerKillAnimal))]
    [ProtoInclude(23, typeof(Actions.GatherWater))]
    [ProtoInclude(24, typeof(Actions.KillFollower))]
    [ProtoInclude(25, typeof(Actions.Mine))]
    [ProtoInclude(26, typeof(Actions.Move))]
    [ProtoInclude(27, typeof(Actions.MoveChildren))]
    [ProtoInclude(37, typeof(Actions.PickBerries))]
    [ProtoInclude(38, typeof(Actions.PlantBerries))]
    [ProtoInclude(35, typeof(Actions.ProgressBuildProject))]
    [ProtoInclude(28, typeof(Actions.Rest))]
    [ProtoInclude(29, typeof(Actions.Rite))]
    [ProtoInclude(40, typeof(Actions.ScareAnimal))]
    [ProtoInclude(30, typeof(Actions.SocialiseRite))]
    [ProtoInclude(31, typeof(Actions.SpawnSocialisePartner))]
    [ProtoInclude(32, typeof(Actions.SwitchHut))]
    [ProtoInclude(33, typeof(Actions.Terraform))]
    [ProtoInclude(41, typeof(Actions.FollowerFightAnimal))]
    [ProtoInclude(42, typeof(Actions.Praise))]
    [ProtoInclude(43, typeof(Actions.BuildHut))]
    [ProtoInclude(44, typeof(Actions.QuickConstruct))]
    public abstract class FollowerAction : Action
    {
        protected Follower follower;

        // Keys every tuning lookup in this class: time units, stamina and need modifiers.
        public abstract FollowerActionType Type { get; }

        protected FollowerAction() { }

        public FollowerAgent FollowerAgent { get { return (FollowerAgent)agent; } }

        // Looked up with the follower, so the budget can differ per follower. Subclasses may
        // override it.
        public virtual int TimeUnitsRequired
        {
            get { return Values.follower.FollowerActionTimeUnits(Type, follower); }
        }

        public virtual float TotalStaminaModification
        {
            get { return Values.follower.FollowerActionStaminaModification(Type); }
        }

        // Recomputed on each read from the two properties above. For example, a total of -6 over 3
        // time units gives -2 per unit.
        public float StaminaModificationPerTimeUnit { get { return  TotalStaminaModification / TimeUnitsRequired; } }


        // Serialized as member 1 of this base type and set by subclasses. Unassigned and Count
        // both count as having no need.
        [ProtoMember(1)]
        public Need requiredFrustrationNeed { get; protected set; }

        public bool HasFrustrationNeed { get { return (requiredFrustrationNeed != Need.Unassigned && requiredFrustrationNeed != Need.Count); } } 

        public override void OnDeserialized(Order order, Agent agent)
        {
            follower = (Follower)agent.Walkable;
            base.OnDeserialized(order, agent);
        }


        public override Status Init(Status lastStatus, Order order, Agent agent)
        {
            try
            {
                follower = (Follower)agent.Walkable;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(string.Format("Error in action {0}: {1} (Agent of {2}: Tried converting IWalkable to type Follower", GetType(), e.Message, agent.gameObject), agent.gameObject);
            }
            // Each Init resets the budget to the amount required now. This happens after the cast
            // because the lookup uses the follower.
            SetTimeUnits(TimeUnitsRequired);
            return base.Init(lastStatus, order,  agent);
        }

        protected override bool UpdateTimeUnits()
        {
            // Stamina changes only when a unit is actually spent. The method returns true while
            // time remains, and false on the tick that spends the last unit.
            if (TimeUnits > 0) 
            {
                ModifyTimeUnits(-1);
                FollowerAgent.ModifyCurrentStamina(StaminaModificationPerTimeUnit);
            }
            return TimeUnits > 0;
        }

        public override void Clear()
        {
            follower = null;
            base.Clear();
        }


        public override void OnSuccess()
        {
            bool affectedByCommandment = false;
            // A null order leaves fOrder null and counts as not affected by a commandment.
            FollowerOrder fOrder = (FollowerOrder)order;
            if (fOrder != null)
            {
                affectedByCommandment = fOrder.IsAffectedByCommandment;
            }
            // Each need change is scaled by the global actions multiplier, and also by the
            // no-commandments multiplier when no commandment applies. For example, a base of 10
            // with multipliers 0.5 and 2 gives 10 without a commandment and 5 with one.
            foreach (Smooth.Algebraics.Tuple<Need,float> needMod in Values.follower.FollowerActionNeedModifiers(Type))
            {
                Need need = needMod._1;
                float modValue = needMod._2;
                modValue *= Values.follower.actionsNeedsMultiplier;
                if (!affectedByCommandment)
                    modValue *= Values.follower.noCmdsNeedsMultiplier;
                follower.ModifyNeed(need, modValue);
            }
        }
    }

}
