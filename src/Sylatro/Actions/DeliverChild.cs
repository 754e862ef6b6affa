/*
 * Delivers a child for a parent follower after a fixed two-unit wait. Each update first checks
 * that the parent still lives, plays the work animation while time remains, and then spawns the
 * child on the given tile. Unless ignoreBonus is set, a twin roll and a fertility festival can
 * each add one more child, both capped by the parent's maximum child count.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class DeliverChild : SimpleFollowerAction
	{
		[ProtoMember(1)]
		Follower parent;
		[ProtoMember(2)]
		Tile childTile;
		[ProtoMember(3)]
		bool ignoreBonus;

		public DeliverChild(){}

		public override SimpleFollowerActionType Type { get { return SimpleFollowerActionType.DeliverChild; } }

		public DeliverChild Set ( Follower parent, Tile childTile, bool ignoreBonus ) {
			this.parent = parent;
			this.childTile = childTile;
			this.ignoreBonus = ignoreBonus;
			// The delivery time is always 2 units, whatever the caller wants.
			SetTimeUnits(2);
			return this;
		}

		public override void OnClear () {
			parent = null;
			childTile = null;
			ignoreBonus = false;
		}

		protected override Status Begin() {
			return Status.Running;
		}

		public override Status Update()
		{
			// A missing or dead parent fails the action on any update, even before the time is up.
			if( parent == null || !parent.IsAlive ) return Status.Failure;
			if(UpdateTimeUnits()) {
				if(simpleFollower.followerAnimation != null)
					simpleFollower.followerAnimation.Work();
				return Status.Running;
			}
			SpawnChild();
			return Status.Success;
		}

		public override object GetTargetObject() {
			return childTile;
		}

		public override ITarget GetTarget() {
			return childTile;
		}

		void SpawnChild () {
			City parentCity = parent.homeCity;
			ChildData childData = parentCity.SpawnChild(parent, childTile);
			parent.children.Add(childData);

			// ignoreBonus skips both extra-child chances, so exactly one child is spawned.
			if(!ignoreBonus){
				if(parentCity.TraitBonuses.CanGetTwins
					&& parent.children.Count < parent.MaxChildrenCount
					&& UnityEngine.Random.value < parentCity.TraitBonuses.TwinChance + TechTree.Bonuses.BirthTwinsChance(parentCity.TraitBonuses.TwinChance)){
					
					// Extra children are spawned without a tile, unlike the first child.
					ChildData twin = parentCity.SpawnChild(parent);
					parent.children.Add(twin);
				}
				// A tier 2 or tier 3 festival of The Fertile adds one more child, independent of
				// the twin roll, so up to three children can come from one delivery.
				if(parentCity.CheckFestival(MonumentType.TheFertile, 2.ToMonumentTier()) || parentCity.CheckFestival(MonumentType.TheFertile, 3.ToMonumentTier())) {
					if(parent.children.Count < parent.MaxChildrenCount){
						ChildData twin = parentCity.SpawnChild(parent);
						parent.children.Add(twin);
					}
				}
			}

			InformationPanel.instance.Open("Overpopulation");
			parentCity.AllFollowersHaveBabiesCheck();
			parentCity.cProps.cityTraits.TriggerReveal(Need.Offspring);

		}
	}
}
