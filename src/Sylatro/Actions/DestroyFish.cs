/*
 * Has a follower fish a school to depletion for a timed stint. Begin marks the school as used and
 * launches the boat animation if the follower has one. Each update removes a fixed number of fish
 * packages while any remain and counts them off a reserved amount. End returns whatever
 * reservation is left to the school. The action ends early with Success once the school can no
 * longer be fished.
 */
using System;
using ProtoBuf;
using UnityEngine.Assertions;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class DestroyFish : FollowerAction
	{
		[ProtoMember(1)]
		public FishSchool target;
		/// <summary>
		/// Fish packages this action promised to destroy; counted down in Update, with any positive
		/// remainder handed back in End.
		/// </summary>
		[ProtoMember(2)]
		public int reservedDestruction;

		public DestroyFish () {}

		public override FollowerActionType Type {
			get {
				return FollowerActionType.DestroyFish;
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
			// Start and ongoing validity use the same test.
			return IsValidTarget(target);
		}

		public DestroyFish Set(bool skipIfFailure = false, int reservedDestruction = 0, FishSchool target = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			this.reservedDestruction = reservedDestruction;
			return this;
		}

		[ProtoBeforeSerialization]
		void OnSerialize() {
			// UnityEngine.Object's implicit bool is false for a destroyed object, so a destroyed
			// school is saved as null.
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
			// A school that disappears or stops being fishable mid-stint counts as Success, not
			// Failure.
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
				// Can go below zero: with 10 reserved and 3 per update, four updates leave -2, and
				// End returns nothing.
				reservedDestruction -= fishToDestroy;
			}
			if(UpdateTimeUnits())
				return Status.Running;
			if ( anim )
				anim.Stop();
			return Status.Success;
		}

		protected override void End() {
			// Only a positive remainder is returned: 10 reserved less three updates of 3 returns
			// 1.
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
