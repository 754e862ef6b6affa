/*
 * Base for actions run by IActionPerformer agents; it caches the performer on Init from
 * agent.ActionPerformer, or after deserialization from a cast of agent.Walkable.
 */
using Sylatro.Actions;
using ProtoBuf;
using System;

#pragma warning disable 0612

namespace Sylatro
{
	// Subset of Action only meant for agents of type IActionPerformer
	[ProtoContract(ImplicitFields=ImplicitFields.None)]
	[ProtoInclude(10, typeof(Die))]
	public abstract class PerformerAction : Action
	{
		/// <summary>
		/// Called when action was deserialized.
		/// </summary>
		public override void OnDeserialized(Order order, Agent agent)
		{
			performer = (IActionPerformer)agent.Walkable;
			base.OnDeserialized(order, agent);
		}

		protected IActionPerformer performer;

		public override Status Init(Status lastStatus, Order order, Agent agent)
		{
			performer = agent.ActionPerformer;
			return base.Init(lastStatus, order, agent);
		}

		/// <summary>
		/// Spends two time units per call, one here and one in the base. From 3 units: 3 to 2, the
		/// base takes it to 1, and it returns true. From 1 unit: 1 to 0, the base skips, and it
		/// returns false.
		/// </summary>
		protected override bool UpdateTimeUnits()
		{
			if (TimeUnits > 0)
				ModifyTimeUnits(-1);
			var retVal = TimeUnits > 0;
			return base.UpdateTimeUnits() && retVal;
		}

		public override void Clear()
		{
			performer = null;
			base.Clear();
		}

		/// <summary>
		/// These are exact type checks, so subclasses of Follower or SimpleFollower give false.
		/// </summary>
		protected bool PerformerIsFollower { get { return performer.GetType() == typeof(Follower); } }
		protected bool PerformerIsSimpleFollower { get { return performer.GetType() == typeof(SimpleFollower); } }
	}
}
