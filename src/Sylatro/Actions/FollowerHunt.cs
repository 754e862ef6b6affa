/*
 * Resolves a follower's hunt in one step and provides static checks that run before a hunt is
 * queued. GetMetalCost picks the spear cost from the follower's metal thresholds, and
 * IsHuntingAllowed refuses hunts that would fill food storage. Set stores the target, the outcome
 * and the cost, and Begin applies them without rolling anything itself.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class FollowerHunt : FollowerAction
	{
		public override FollowerActionType Type { get { return FollowerActionType.FollowerHunt; } }

		[ProtoMember(1)]
		public Animal target;

		[ProtoMember(2)]
		public float metalCost;

		[ProtoMember(3)]
		public bool success;

		public FollowerHunt() { }

		public override void OnClear()
		{
			target = null;
		}

		/// <summary>
		/// Tiers are tested from abundance down. Below the satisfied level the tier cost stays 0,
		/// and the clamp below lifts it to the minimum huntMetalCost.
		/// </summary>
		public static float GetMetalCost(Follower follower, float metalAvailable)
		{
			float metalCost = 0;
			if(metalAvailable >= follower.metalsAbundanceLevel)
			{
				metalCost = Values.follower.huntMetalCostAbundance;
			}
			else if(metalAvailable >= follower.metalsSatisfiedLevel)
			{
				metalCost = Values.follower.huntMetalCostSatisfied;
			}

			metalCost = Mathf.Clamp(metalCost, Values.follower.huntMetalCost, metalAvailable);

			return metalCost;
		}

		public static bool IsHuntingAllowed(Follower follower, AnimalType animalType, IEnumerable<CommandmentFoundation> affectedBy = null)
		{
			CityStorage storage = follower.homeCity.cProps.storage;
			float foodToAdd = Values.follower.GetFoodForHuntingAnimal(animalType) + TechTree.Bonuses.HuntFoodYield(follower, animalType);
			bool mapIsAffectedBy = affectedBy != null && !affectedBy.IsEmpty<CommandmentFoundation>();
			// A non-empty affectedBy switches the cap from the city's head count to the map-wide
			// follower cap. Example: foodMax 10 and 4 followers give a cap of 40; 35 stored plus a
			// 5-food kill reaches 40, so hunting is refused.
			float cityCap = mapIsAffectedBy ? Values.storage.foodMax * Values.map.followerCap : Values.storage.foodMax * follower.homeCity.followers.Count;

			if(foodToAdd + storage.GetStorageFood >= cityCap)
			{
				return false;
			}

			return true;
		}

		public FollowerHunt Set(bool skipIfFailure = false, Animal target = null, bool success = true, float metalCost = 0)
		{
			this.skipIfFailure = skipIfFailure;

			this.target = target;
			this.success = success;
			this.metalCost = metalCost;

			return this;
		}

		/// <summary>
		/// Before protobuf writes the object, a target that tests false is replaced by a plain
		/// null.
		/// </summary>
		[ProtoBeforeSerialization]
		void OnSerialize()
		{
			if(!target)
			{
				target = null;
			}
		}

		protected override Status Begin()
		{
			if(follower)
			{
				// This runs before the target check, so even a hunt with no target drops this
				// thought.
				follower.thoughtCollection.UnTriggerThought (ThoughtTrigger.HuntDangerousReckless);
			}

			if(!target)
			{
				return Status.Failure;
			}

			// Metal is charged whether or not the hunt succeeds, less the tech-tree reduction.
			follower.SpendResource(Resource.Metal, metalCost - TechTree.Bonuses.HuntingReducedMetal(metalCost), true, "HUNTING SPEAR");

			follower.homeCity.cProps.cityTraits.TriggerReveal(Need.Safety);

			if(success)
			{
				FollowerAnimation anim = follower.followerAnimation;

				anim.Success();

				// Only the base yield is credited here; the tech-tree bonus counted in
				// IsHuntingAllowed is not added.
				follower.AddResource(Resource.Food, Values.follower.GetFoodForHuntingAnimal(this.target.animalType), true, "HUNTING");

				EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Food, (int)Values.follower.GetFoodForHuntingAnimal(target.animalType)));
				Statistics.GetInstance().OnFoodCollected(FoodCollectorType.Hunters, (int)Values.follower.GetFoodForHuntingAnimal(target.animalType));

				target.Kill(follower, "eaten_by_follower");

				anim.DisableAllTools();
				anim.EnableTool(1, true);
				anim.GetComponent<WorkerSound>().HunterHuntSuccess(1);
			}
			else if(!AnimalValues.IsHerbivore(target.animalType))
			{
				// A failed hunt lowers Safety only when the target is not a herbivore.
				follower.homeCity.ModifyNeed(Need.Safety, -1);
			}

			// Association words and counts are recorded for every hunt that gets here, successful
			// or not; only the dangerous-kill events depend on success.
			AssociationList list = AssociationList.Instance;
			list.AddBaseWord(Word.Hungry);
			if(target.animalType == AnimalType.Antelope)
			{
				list.AddBaseWord(Word.Antelope);
				list.AddBaseWord(Word.Savannah);
				list.AddActionCount(AssociationList.ActionCounter.actionAntelope);
			}
			else if(target.animalType == AnimalType.Ostrich)
			{
				list.AddBaseWord(Word.Ostrich);
				list.AddBaseWord(Word.Desert);
				list.AddActionCount(AssociationList.ActionCounter.actionOstrich);
			}
			else if(target.animalType == AnimalType.Hyena)
			{
				list.AddBaseWord(Word.Hyena);
				list.AddBaseWord(Word.Desert);
				list.AddActionCount(AssociationList.ActionCounter.actionHyena);
				if(success) EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.DangerousKilled));
			}
			else if(target.animalType == AnimalType.Lion)
			{
				list.AddBaseWord(Word.Lion);
				list.AddBaseWord(Word.Savannah);
				list.AddActionCount(AssociationList.ActionCounter.actionLion);
				if(success) EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.DangerousKilled));
			}
			else if(target.animalType == AnimalType.Hippo)
			{
				list.AddBaseWord(Word.Hippo);
				list.AddBaseWord(Word.Jungle);
				list.AddActionCount(AssociationList.ActionCounter.actionHippo);
				if(success) EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.DangerousKilled));
				// A successful hippo kill by a follower at or past retirement age raises a
				// separate event.
				if (success && follower.age >= follower.retirementAge) {
					EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.OldKilledHippo));
				}
			}
			return Status.Success;
		}

		public override object GetTargetObject()
		{
			return target;
		}

		public override ITarget GetTarget()
		{
			return target;
		}
	}
}
