/*
 * Base for actions that need an IWalkable agent; it caches agent.Walkable on Init and on
 * deserialization and drops it on Clear, so pooled instances keep no agent.
 */
using Sylatro.Actions;
using ProtoBuf;
using System;

#pragma warning disable 0612

namespace Sylatro
{
	[ProtoContract(ImplicitFields=ImplicitFields.None)]
	[ProtoInclude(13, typeof(Wait))]
	[ProtoInclude(12, typeof(WaitForSemaphore))]
	[ProtoInclude(14, typeof(WaitForSemaphores))]
	[ProtoInclude(11, typeof(WalkToTarget))]
	public abstract class WalkableAction : Action
	{
		/// <summary>
		/// Called when action was deserialized.
		/// </summary>
		public override void OnDeserialized(Order order, Agent agent)
		{
			// Here the base runs first and walkable is set afterwards, whereas the follower and
			// performer variants set their field before calling the base.
			base.OnDeserialized(order, agent);
			walkable = agent.Walkable;
		}

		protected IWalkable walkable;
		public override Status Init(Status lastStatus, Order order, Agent agent)
		{
			walkable = agent.Walkable;
			return base.Init(lastStatus, order, agent);

		}

		public override void Clear()
		{
			walkable = null;
			base.Clear();
		}

		protected bool WalkableIsFollower { get { return walkable.GetType() == typeof(Follower); } }
		protected bool WalkableIsSimpleFollower { get { return walkable.GetType() == typeof(SimpleFollower); } }
	}
}
