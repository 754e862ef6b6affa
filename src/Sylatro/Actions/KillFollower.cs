/*
 * One follower kills another, then keeps working for its remaining time units. Begin does the
 * killing at once, and Update only plays the work animation until UpdateTimeUnits reports no time
 * left.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class KillFollower : FollowerAction
	{
		public override FollowerActionType Type { get { return FollowerActionType.KillFollower; } }

		[ProtoMember(1)]
		public Follower target;

		public KillFollower() { }

		public override void OnClear()
		{
			target = null;
		}

		public KillFollower Set(bool skipIfFailure = false, Follower target = null)
		{
			this.skipIfFailure = skipIfFailure;

			this.target = target;

			return this;
		}

		[ProtoBeforeSerialization]
		void OnSerialize()
		{
			if(!target)
			{
				target = null;
			}
		}

		protected override Status Begin()
		{
			if(!target)
			{
				return Status.Failure;
			}

			// If either follower is already dead, the action ends as a success without any effect.
			if(!follower.IsAlive || !target.IsAlive)
			{
				return Status.Success;
			}

			// The killer's home city loses Safety before the kill.
			follower.homeCity.ModifyNeed(Need.Safety, -1);
			target.Kill(CauseOfDeath.KilledByFollower, follower);

			// The cast requires the owning order to be a FollowerOrder; its commandment flag picks
			// which murder thought is triggered.
			FollowerOrder foll_order = (FollowerOrder)order;
			follower.thoughtCollection.TriggerThought(foll_order.IsAffectedByCommandment ? ThoughtTrigger.MurderedNeighbourBecauseGod : ThoughtTrigger.MurderedNeighbourBecauseSafety);


			return Status.Running;
		}

		public override Status Update()
		{
			FollowerAnimation anim = follower.followerAnimation;
			if(anim)
			{
				anim.Work();
			}

			if(UpdateTimeUnits())
			{
				return Status.Running;
			}
			else
			{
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
