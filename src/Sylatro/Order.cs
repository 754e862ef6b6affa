/*
 * A pooled, protobuf-serialized order made of an action type, an optional claim and an ordered
 * list of actions. Create borrows from a static pool whose reset delegate clears all three.
 * Destroy destroys each action before handing the order back, so the order must not be used after
 * that call. After loading, OnDeserialized gives each action the order and its agent. It logs any
 * exception instead of rethrowing it, so the remaining actions still run.
 */
using System;
using ProtoBuf;
using Smooth.Pools;
using UnityEngine;

namespace Sylatro
{
	[ProtoContract]
	[ProtoInclude (10, typeof (FollowerOrder))]
	public class Order
	{
		[ProtoMember (2)]
		public IClaimable claim;
		[ProtoMember (5)]
		public Task actionType;
		[ProtoMember (4)]
		public System.Collections.Generic.List <Action> actions = Memory.New <System.Collections.Generic.List <Action>> ();

		public static Order Create ()
		{
			return pool.Borrow ();
		}

		public void Destroy ()
		{
			for (int i = 0, actionsCount = actions.Count; i < actionsCount; i++)
			{
				actions [i].Destroy ();
			}
			pool.Release (this);
		}

		[ProtoBeforeSerialization]
		void OnSerialize ()
		{
			if (claim == null)
			{
				claim = null;
			}
		}

		public void OnDeserialized (Agent agent)
		{
			foreach (Action action in actions)
			{
				try
				{
					action.OnDeserialized (this, agent);
				}
				catch (Exception e)
				{
					Debug.LogException (e);
				}
			}
		}

		public Order SetAndClear (Task actionType = Task.Unassigned, IClaimable claim = null)
		{
			this.actionType = actionType;
			this.claim = claim;
			// Only empties the list; the actions themselves are destroyed by Destroy, not here.
			actions.Clear ();
			return this;
		}

		static Pool <Order> pool = new Pool <Order> (Memory.New <Order>, order => order.SetAndClear (claim: null));

		public Order AddAction (Action action)
		{
			// Returns this so that calls can be chained while the action queue is built in order.
			actions.Add (action);
			return this;
		}

		public override string ToString ()
		{
			return string.Format ("Order {{ actionType: {0}, actions: {1} }}", actionType, actions.Count);
		}
	}
}
