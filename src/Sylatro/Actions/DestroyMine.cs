/*
 * Has a follower destroy a mine after a timed wait. Begin refuses a missing or already razed mine.
 * A warrior lights fire particles on the mine and plays a looping animation, while a non-warrior
 * plays the build animation. When the time runs out, the map destroys the mine.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class DestroyMine : GeneralFollowerAction
	{
		[ProtoMember(1)]
		global::Mine target;

		/// <summary>
		/// Picks the fire particles and the looping animation; unlike in the farm action, it is not
		/// passed to the map.
		/// </summary>
		[ProtoMember(2)]
		bool warrior;

		[ProtoMember(3)]
        public OreType oreType;
		
		public DestroyMine () {}

		public static Predicate<global::Mine> isValidTarget = IsValidTarget;
		public static bool IsValidTarget(global::Mine target)
		{
			bool valid = false;
			// A mine already razed is refused along with null.
			if( target != null && !target.isRaized )
			{
				valid = true;
			}
			return valid;
		}

		public DestroyMine Set(bool skipIfFailure = false, global::Mine target = null, bool warrior = false, OreType oreType = OreType.NoOre)
		{
			this.skipIfFailure = skipIfFailure;
			this.target = target;
            this.oreType = oreType;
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
			if ( warrior ) {
				target.ShowFireParticles( true );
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
			if(UpdateTimeUnits()){
			    return Status.Running;
			} else {
			    Map map = Map.current;
			    // Map.DestroyMine gets only the mine, not the warrior flag.
			    map.DestroyMine(target);
			    return Status.Success;
			}
		}

		public override ITarget GetTarget()
		{
			return target;
		}
	}
}
