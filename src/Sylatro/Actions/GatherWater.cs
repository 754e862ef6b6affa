/*
 * Keeps a follower working at a tile for a terraform project, replaying the Special4 animation
 * while facing the tile. Begin and each Update fail once the project is missing or finished.
 * Otherwise Update keeps running until UpdateTimeUnits reports no time left, and then succeeds.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class GatherWater : FollowerAction
	{
		public override FollowerActionType Type { get { return FollowerActionType.GatherWater; } }

		[ProtoMember(1)]
		CityTerraformProject project;

		[ProtoMember(2)]
		Tile targetTile;

		[ProtoMember(3)]
		int timeUnitsSpent;

		public GatherWater() { }

		public override void OnClear()
		{
			project = null;
			targetTile = null;
		}

		public GatherWater Set(bool skipIfFailure = false, Tile targetTile = null, CityTerraformProject project = null)
		{
			this.skipIfFailure = skipIfFailure;

			this.targetTile = targetTile;
			this.project = project;

			return this;
		}

		protected override Status Begin ()
		{
			if(project == null || project.IsFinished)
			{
				return Status.Failure;
			}

			FollowerAnimation anim = follower.followerAnimation;
			if(anim)
			{
				anim.LookToPoint(targetTile.centerTile.point);
			}
			anim.Special4();

			return Status.Running;
		}

		public override Status Update ()
		{
			FollowerAnimation anim = follower.followerAnimation;
			if(anim)
			{
				anim.LookToPoint(targetTile.centerTile.point);
			}

			// The facing update happens before the project check, so the follower turns toward the
			// tile even on the tick it fails.
			if(project == null || project.IsFinished)
			{
				return Status.Failure;
			}

			if(UpdateTimeUnits())
			{
				anim.Special4();

				// timeUnitsSpent counts ticks only for the current run; it is reset to zero on
				// success, in End and when the action is skipped.
				timeUnitsSpent += 1;

				return Status.Running;
			}
			else
			{
				timeUnitsSpent = 0;

				return Status.Success;
			}
		}

		protected override void OnSkipped ()
		{
			timeUnitsSpent = 0;
		}

		protected override void End ()
		{
			timeUnitsSpent = 0;
		}

		public override ITarget GetTarget()
		{
			return targetTile;
		}
	}
}
