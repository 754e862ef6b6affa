/*
 * Makes a follower destroy a farm after a timed wait. The warrior flag picks a looping animation
 * instead of the build animation and is passed on to Map.DestroyFarm when the time is up. Validity
 * is only a null check.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class DestroyFarm : GeneralFollowerAction
	{
		[ProtoMember(1)]
		global::Farm target;

		[ProtoMember(2)]
		bool warrior;
		
		public DestroyFarm () {}

		public static Predicate<global::Farm> isValidTarget = IsValidTarget;
		public static bool IsValidTarget(global::Farm target)
		{
			// A non-null farm is enough; its state is not checked.
			return target != null;
		}

		public DestroyFarm Set(bool skipIfFailure = false, global::Farm target = null, bool warrior = false)
		{
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			this.warrior = warrior;
			return this;
		}

		public override void OnClear()
		{
			target = null;
		}
		
		protected override Status Begin()
		{
			if( !IsValidTarget(target) )
			{
				return Status.Failure;
			}

			FollowerAnimation anim = follower.followerAnimation;
			if ( anim ) {
				anim.LookToPoint(target.centerTile.point);
				if ( warrior ) {
					anim.Looping();
				} else {
					anim.Build();
				}
			}

			return Status.Running;
		}
		
		public override Status Update()
		{
			// UpdateTimeUnits returning true means time remains; the farm is destroyed on the
			// first update after that.
			if(UpdateTimeUnits()){
			    return Status.Running;
			} else {
			    Map map = Map.current;
			    map.DestroyFarm(target, warrior);
			    return Status.Success;
			}
		}

		public override ITarget GetTarget()
		{
			return target;
		}
	}
}
