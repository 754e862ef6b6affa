/*
 * Makes a follower wither a berry bush. Begin fails on a missing bush and starts the work
 * animation. Update waits out the action's time, then sets the bush to withering and stops the
 * animation.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class DestroyBerries : FollowerAction
	{
		[ProtoMember(1)]
		public BerryBush target;

		public DestroyBerries() {}

		public override FollowerActionType Type { get { return FollowerActionType.DestroyBerries; } } 

		public DestroyBerries Set(bool skipIfFailure = false, BerryBush target = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			return this;
		}

		protected override Status Begin()
		{
			// Only null is checked; the bush's state is not checked before work starts.
			if(target == null)
				return Status.Failure;
			// followerAnimation may be missing, so it is null-checked here and in Update, as in
			// the other actions.
			if(follower.followerAnimation != null)
				follower.followerAnimation.Work();
			return Status.Running;
		}
		
		public override Status Update()
		{
			if(UpdateTimeUnits()){
				return Status.Running;
			} else {
				// The bush is set to withering only once the time is used up.
				DestroyBush();
				if(follower.followerAnimation != null)
					follower.followerAnimation.Stop();
                return Status.Success;
			}
		}
		
		void DestroyBush()
		{
			target.SetToWithering();
		}
		
		public override ITarget GetTarget()
		{
			return target;
		}

		public override void OnClear()
		{
			target = null;
		}
	}
}
