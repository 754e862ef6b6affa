/*
 * Makes a follower eat another follower. Begin checks the victim, then does all the work at once:
 * it lowers the home city's Safety need, feeds the eater, kills the victim, optionally adds faith
 * and triggers a thought. Update then only waits out the remaining time.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class EatFollower : FollowerAction 
	{
		[ProtoMember(1)]
		public Follower target;

		public EatFollower() {}
		
		public override FollowerActionType Type {
			get {
				return FollowerActionType.EatFollower;
			}
		}

		public override void OnClear()
		{
			target = null;
		}

		public EatFollower Set(bool skipIfFailure = false, Follower target = null)
		{
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			return this;
		}

		[ProtoBeforeSerialization]
		void OnSerialize() {
			// A destroyed Unity follower tests false and is saved as null.
			if(!target) {
				target = null;
			}
		}

		protected override Status Begin()
		{
			// A missing victim or one at sea fails the action.
			if( !target || target.IsAtSea ) {
				return Status.Failure;
			}
			// If either party is already dead, the action succeeds at once without feeding anyone.
			if(!follower.IsAlive || !target.IsAlive) {
				return Status.Success;
			}
			FollowerAnimation anim = follower.followerAnimation;
			if ( anim ) {
				anim.Work( );
			}
			// Every successful meal lowers the city's Safety need by 1.
			follower.homeCity.ModifyNeed(Need.Safety, -1f);
			FollowerValues values = Values.follower;
			float foodFromTarget = values.cannibalFood + TechTree.Bonuses.FoodFromCannibalism();
			// The hunger taken scales with the victim's hunger ratio, twice over: with 10 food and a
			// victim at 0.5 of max it is 10.02, taken only while it is below the eater's hunger.
			float meal = foodFromTarget * ( ( target.hunger + 0.01f) / ( target.hungerMax ) * 2 );
			if ( meal < follower.hunger ) {
				follower.hunger -= meal;
			} else {
				// This branch uses the base food amount rather than the meal: with 10 food and
				// hunger 4, hunger drops to 0 and 6 food is added.
				float foodToHungerNeed = foodFromTarget - follower.hunger;
				follower.hunger = 0f;
                follower.AddResource(Resource.Food, foodToHungerNeed, true, "EATING NEIGHBOUR");
			}
			target.Kill(CauseOfDeath.Cannibalized, follower);
			// With the cannibalism-faith tech bonus above zero, the city gains a fixed 15 faith
			// units.
			if ( TechBonus.GetBonus( TechTree.TechBonusID.CannibalismIncreaseFaith ) > 0 ) {
				float faithModifier = 15f;
				follower.homeCity.cProps.faith.ChangeCurrentFaithUnits(faithModifier, true);
			}
			follower.thoughtCollection.TriggerThought( ThoughtTrigger.AteNeighbourBecauseGod );
			return Status.Running;
		}
		
		public override Status Update()
		{
			if(UpdateTimeUnits()) {
				return Status.Running;
			} else {
				return Status.Success;
			}
		}

		public override ITarget GetTarget()
		{
			return target;
		}
	}
}
