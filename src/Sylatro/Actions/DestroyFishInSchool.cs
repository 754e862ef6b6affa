/*
 * Has a follower clear fish from a school over a timed stint, following the same steps as
 * DestroyFish. Begin marks the school as used and starts the boat animation. Each update removes a
 * fixed number of packages while any remain and counts them off a reserved amount, and End returns
 * any positive remainder. The action type differs, and the animation is not stopped when the time
 * runs out.
 */
using System;
using ProtoBuf;
using UnityEngine.Assertions;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class DestroyFishInSchool : FollowerAction
	{
		[ProtoMember(1)]
		public FishSchool target;
		/// <summary>
		/// Fish packages reserved for this action; it can go negative when more are removed than
		/// were reserved.
		/// </summary>
		[ProtoMember(2)]
		public int reservedDestruction;

		public DestroyFishInSchool () {}

		public override FollowerActionType Type {
			get {
				return FollowerActionType.DestroyFishInSchool;
			}
		}

		public override void OnClear ()
		{
			target = null;
		}

		public static Predicate<FishSchool> isValidTarget = IsValidTarget;
		public static bool IsValidTarget(FishSchool target)
		{
			return target != null && target.CanBeFishedFrom;
		}

		public static Predicate<FishSchool> isValidStartTarget = IsValidStartTarget;
		public static bool IsValidStartTarget(FishSchool target)
		{
			return IsValidTarget(target);
		}

		public DestroyFishInSchool Set(bool skipIfFailure = false, int reservedDestruction = 0, FishSchool target = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			this.reservedDestruction = reservedDestruction;
			return this;
		}


		[ProtoBeforeSerialization]
		void OnSerialize() {
			// A destroyed Unity object tests false here, so it is saved as null.
			if(!target) {
				target = null;
			}
		}

		protected override Status Begin()
		{
			if( !target || !target.CanBeFishedFrom)
			{
				return Status.Failure;
			}
			target.RegisterUse();
			if(follower.followerAnimation && follower.followerAnimation.HasBoat)
				follower.followerAnimation.ActivateBoat(true);
			return Status.Running;
		}
		
		public override Status Update()
		{
			// Losing the school or its fishable state ends the action with Success.
			if(target == null || !target.CanBeFishedFrom)
				return Status.Success;
			FollowerAnimation anim = follower.followerAnimation;
			if ( anim ) {
				anim.LookToPoint( target.transform.position );
				anim.Work( );
			}
			if(target.HasFish){
				int fishToDestroy = IslandFishManager.values.packagesDestroyedPerUpdate;
				target.DestroyFish( fishToDestroy );
				reservedDestruction -= fishToDestroy;
			}
			// When the time runs out the action ends without stopping the work animation.
			if(UpdateTimeUnits())
				return Status.Running;
			return Status.Success;
		}

		protected override void End() {
			// With 9 reserved and 4 removed per update, two updates leave 1 to return; a third
			// leaves -3 and nothing is returned.
			if(reservedDestruction > 0)
				target.ReturnReservedTime(reservedDestruction);
		}

		public override object GetTargetObject()
		{
			return target;
		}

		public override ITarget GetTarget ()
		{
			return target;
		}
	}
}
