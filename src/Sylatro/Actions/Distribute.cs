/*
 * Sends a follower on a timed distribution visit to a target. Begin opens the Distribute
 * information panel and starts the work animation. Update keeps the follower facing the target
 * until the time runs out, then stops the animation and reports Success. IsValidTarget decides
 * which followers have a need to be met.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class Distribute : SimpleFollowerAction
	{
		[ProtoMember(1)]
		ITarget target;

		public Distribute () {}

		public override SimpleFollowerActionType Type { get { return SimpleFollowerActionType.Distribute; } }

		public static Predicate<Follower> isValidTarget = IsValidTarget;
		public static bool IsValidTarget(Follower target)
		{
			// A follower has demand if either its own food is below its food abundance level or
			// its city's metals per follower are below its metal abundance level.
			bool foodDemand = target.food < target.foodAbundanceLevel;
			bool metalDemand = target.homeCity.cProps.storage.GetMetalsPerFollower () < target.metalsAbundanceLevel;
			return (foodDemand || metalDemand);
		}

		public Distribute Set(ITarget target = null, int timeUnitsAvailable = 0, bool skipIfFailure = false) {
			this.target = target;
			this.skipIfFailure = skipIfFailure;
			SetTimeUnits(timeUnitsAvailable);
			return this;
		}

		public override void OnClear()
		{
			target = null;
		}

		[ProtoBeforeSerialization]
		void OnSerialize() {
			if(target == null)
				target = null;
		}

		protected override Status Begin()
		{
			InformationPanel.instance.Open("Distribute");
			simpleFollower.followerAnimation.Work();
			return Status.Running;
		}

		public override Status Update()
		{
			FollowerAnimation anim = simpleFollower.followerAnimation;
			// Resources are not moved here; Update only times the visit and turns the follower
			// toward the target.
			if(UpdateTimeUnits()){
				if ( target != null && anim ) {
					anim.LookToPoint( target.centerTile.point );
				}
				return Status.Running;
			}
			if ( anim ) {
				anim.Stop();
			}

			return Status.Success;
		}

		public override object GetTargetObject()
		{
			return target;
		}

		public override ITarget GetTarget ()
		{
			return target;
		}

		public enum ResourceType
		{
			None = 0,
			Food = 1,
			Metal = 2
		}
	}
}
