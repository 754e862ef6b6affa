/*
 * Turns an ore deposit into a mine over a timed build. Begin checks the target, sets the build
 * time, spawns a construction site and works out how much metal to spend each update. Update plays
 * the build animation, pays metal and advances the site's decoration until the time runs out, then
 * has the map create the mine. End credits one construction to the home city's expertise and
 * destroys the site. After loading, OnDeserialized rebuilds the site's visuals from the saved
 * time.
 */
using System;
using UnityEngine;
using ProtoBuf;
using Smooth.Algebraics;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class BuildMine : FollowerAction 
	{
		/// <summary>
		/// The ore to build on; the Update step that finishes the mine passes it to Map.CreateMine.
		/// </summary>
		[ProtoMember(1)]
		public Ore target;
		/// <summary>
		/// Spawned in Begin, destroyed and nulled in End; OnDeserialized null-checks it because a
		/// saved action may not have begun.
		/// </summary>
		[ProtoMember(2)]
		ConstructionSite site;
		/// <summary>
		/// Metal spent on each running update, fixed in Begin as metalCost divided by the already
		/// shortened build time.
		/// </summary>
		[ProtoMember(3)]
        float costPerUpdate;
		[ProtoMember(4)]
		public float metalCost;
		[ProtoMember(5)]
        public OreType oreType;
		[ProtoMember(6)]
		public bool frustrated;
		
		public BuildMine () {}
		
		public override FollowerActionType Type { get { return FollowerActionType.BuildMine; } }

		/// <summary>
		/// A cached delegate, so callers can pass the check as a Predicate without converting the
		/// method group again.
		/// </summary>
		public static Predicate<Ore> isValidTarget = IsValidTarget;
		public static bool IsValidTarget(Ore target)
		{
			// The ore qualifies only without a mine and with no claimed mine, and only with more
			// chunks than the minimum work time, so a value equal to it fails.
			if (target != null && !target.hasMine && (target.mine == null || !target.mine.isClaimed))
				return target.chunks > Values.follower.minWorkTime;
			else
				return false;
		}
		
		public static Predicate<Ore> isValidTargetWithOvergrowth = IsValidTargetWithOvergrowth;
		public static bool IsValidTargetWithOvergrowth ( Ore target ) {
			if( target != null && !target.hasMine && (target.mine == null || !target.mine.isClaimed) && target.chunks > Values.follower.minWorkTime)
			{
				// The extra rule over IsValidTarget: ore under Extreme overgrowth is refused.
				return target.GetOvergrowth != Tile.Overgrowth.Extreme;
			} else {
				return false;
			}
		}
		
		public static float GetMetalCost(Follower follower)
		{
			// The follower argument is not read; every follower pays the same configured cost.
			return Values.follower.mineMetalCost;
		}

		/// <summary>
		/// Set leaves site and costPerUpdate alone; Begin sets both.
		/// </summary>
		public BuildMine Set ( bool skipIfFailure = false, Ore target = null, float metalCost = 0f, OreType oreType = OreType.NoOre, bool frustrated = false )
		{
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			this.metalCost = metalCost;
            this.oreType = oreType;
			this.frustrated = frustrated;
			return this;
		}

		public override void OnClear()
		{
			target = null;
			site = null;
		}

		/// <summary>
		/// The site is decorated with the time left after the tech build-speed bonus is taken off,
		/// so a loaded build looks about as far along as its remaining time.
		/// </summary>
		public override void OnDeserialized(Order order, Agent agent)
		{
			base.OnDeserialized(order, agent);
			if(site){
				site.OnDeserialized();
				site.AddDefaultDecorationTiles(follower.island);
                site.Decorate(TimeUnits - (int)TechTree.Bonuses.BuildSpeed(TimeUnits));
			}
		}
		
		protected override Status Begin()
		{
		    // With jungle mining unlocked, overgrowth is not checked at all.
		    if ( TechTree.Bonuses.AllowedJungleMining() ) {
				if ( !IsValidTarget(target) )
					return Status.Failure;
			} else {
				if( !IsValidTargetWithOvergrowth(target) )
					return Status.Failure;
			}
			follower.SpendResource(Resource.Metal, 0f, true, "CONSTRUCTING");
			float factor = follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Construction) * Values.follower.constructionPerExpertiseBonus;
			// Expertise shortens the time by a fraction, then the tech bonus is subtracted. With
			// 100 units, level 2 and a 0.05 bonus per level, factor is 0.1, giving 90; if
			// BuildSpeed returns 10 the time becomes 80, truncated to int.
			float mod = ((1f - factor) * TimeUnits) - TechTree.Bonuses.BuildSpeed(TimeUnits);
			SetTimeUnits((int)mod);
			site = PrefabHelper.Spawn<ConstructionSite>(follower.map.constructionSitePrefab, follower.map.constructionSiteFolder);
			site.Initialize(target.centerTile, ConstructionSite.Type.Mine, Option.Create(follower.homeCity), false);
			site.AddDefaultDecorationTiles(follower.island);
			site.Decorate(TimeUnits);
			// Computed after SetTimeUnits, so the cost is spread over the shortened time: 40 metal
			// over 80 units is 0.5 per update.
			costPerUpdate = metalCost / TimeUnits;
			return Status.Running;
		}
		
		protected override void End()
		{
			follower.homeCity.cProps.expertise.OnConstructionComplete(1);
			if(site){
				UnityEngine.Object.Destroy(site.gameObject);
				site = null;
			}
		}

		public override Status Update()
		{
			FollowerAnimation anim = follower.followerAnimation;
			if ( anim ) {
				anim.LookToPoint( target.centerTile.point );
                anim.Build();
				anim.SetWorkSpeed(frustrated ? Values.follower.abundanceFrustrationWorkSpeed : 1f);
			}

			// Each update that still has time left pays one slice of metal and advances the site's
			// decoration one step.
			if (UpdateTimeUnits()) {
				follower.SpendResource(Resource.Metal, costPerUpdate, true, string.Empty, 1f, true);
				site.StepDecoration();
				return Status.Running;
			}
			Map map = follower.map;
			map.CreateMine(target);
            // Building on metal ore also reveals the city's Safety trait need.
            if (oreType == OreType.Metal)
            {
                follower.homeCity.cProps.cityTraits.TriggerReveal(Need.Safety);
            }
			return Status.Success;
	    }

		public override ITarget GetTarget()
		{
			return target;
		}
	}
}
