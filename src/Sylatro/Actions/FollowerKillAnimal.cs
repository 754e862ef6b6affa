/*
 * Kills the follower's target animal in a single step with no time spent. It then raises the
 * dangerous-kill event for hippos, hyenas and lions, plus a further event when a follower at or
 * past retirement age kills a hippo.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class FollowerKillAnimal : FollowerAction
	{
		public override FollowerActionType Type { get { return FollowerActionType.FollowerKillAnimal; } }

		[ProtoMember(1)]
		public Animal target;

		public FollowerKillAnimal() { }

		public override void OnClear()
		{
			target = null;
		}

		public FollowerKillAnimal Set(bool skipIfFailure = false, Animal target = null)
		{
			this.skipIfFailure = skipIfFailure;

			this.target = target;

			return this;
		}

		[ProtoBeforeSerialization]
		void OnSerialize()
		{
			// Before serialization, a target that tests false is swapped for a plain null.
			if(!target)
			{
				target = null;
			}
		}

		protected override Status Begin()
		{
			// A missing target fails the action; otherwise Begin returns Success without crediting
			// any food or resource.
			if(!target)
			{
				return Status.Failure;
			}

			target.Kill (follower, "killed_by_follower");
			if(target.animalType == AnimalType.Hippo || target.animalType == AnimalType.Hyena || target.animalType == AnimalType.Lion)
			{
				EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.DangerousKilled));
			}
			if(target.animalType == AnimalType.Hippo && follower.age >= follower.retirementAge)
			{
				EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.OldKilledHippo));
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
