/*
 * Sends a simple follower to heckle a rival city: it works while facing that city until its time
 * units run out, then worsens the rival's opinion of the heckler's city. Set fixes the available
 * time through SetTimeUnits. End and OnSkipped both reset the heckler slot in the home city's
 * diplomacy and clear the look target.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class Heckle : SimpleFollowerAction
	{
		public override SimpleFollowerActionType Type { get { return SimpleFollowerActionType.Heckle; } }

		[ProtoMember(1)]
		public City ourCity;

		[ProtoMember(2)]
		public City theirCity;

		public Heckle() { }

		public Heckle Set(City ourCity = null, City theirCity = null, int timeUnitsAvailable = 0, bool skipIfFailure = false)
		{
			this.ourCity = ourCity;
			this.theirCity = theirCity;
			this.skipIfFailure = skipIfFailure;

			SetTimeUnits(timeUnitsAvailable);

			return this;
		}

		public override void OnClear()
		{
			ourCity = null;
			theirCity = null;
		}

		protected override Status Begin()
		{
			if(simpleFollower.followerAnimation)
			{
				simpleFollower.followerAnimation.Work();
				// theirCity is read here only when an animation exists.
				simpleFollower.followerAnimation.LookToPoint(theirCity.centerTile.point);
			}

			return Status.Running;
		}
	
		public override Status Update()
		{
			FollowerAnimation anim = simpleFollower.followerAnimation;

			// A true result from UpdateTimeUnits means time remains, so the follower keeps
			// working.
			if(UpdateTimeUnits())
			{
				if(anim)
				{
					anim.Work();
				}
				return Status.Running;
			}
			else
			{
				// Every branch taken after the time runs out ends with Success and the Fail
				// animation; only the opinion and concern changes differ.
				if(anim)
				{
					anim.Stop();
				}
					
				if(ourCity != null && theirCity != null)
				{
					CityOpinion opinion = theirCity.cityRelations.GetOpinionByCity(ourCity);
					if(opinion != null)
					{
						// The change is the fixed hecklerOpinionChange value, logged in recent
						// history with Heckling as the cause.
						float oldOpVal = Values.follower.hecklerOpinionChange;
						opinion.ModifyOpinion(oldOpVal);
						opinion.OnRecentHistoryChange(false, OpinionAffectedBy.Heckling);

						//if the opinion gets worse off hateful increase concern
						if(opinion.GetCurrentFeeling() == CityFeelings.Hate)
						{
							opinion.Concern += Values.diplomacy.minimumConcernToAllianceOrWar;
							if(anim) anim.Fail();
							return Status.Success;
						}
					}

					if(anim) anim.Fail();
					return Status.Success;
				}

				if(anim) anim.Fail();
				return Status.Success;
			}
		}

		protected override void End()
		{
			ourCity.cProps.diplomacy.ResetHeckler();
			if(simpleFollower.followerAnimation)
			{
				simpleFollower.followerAnimation.RemoveLookTarget();
			}

			if(ourCity != null)
			{
				CityOpinion opinion = ourCity.cityRelations.GetOpinionByCity(theirCity);

				if(opinion != null)
				{
					// On End the home city's alliance inclination toward the rival is wiped to
					// zero; a skipped heckle leaves it unchanged.
					opinion.allianceInclination = 0f;
				}
			}
		}

		protected override void OnSkipped()
		{
			ourCity.cProps.diplomacy.ResetHeckler();
			if(simpleFollower.followerAnimation)
			{
				simpleFollower.followerAnimation.RemoveLookTarget();
			}
		}
			
		public override object GetTargetObject()
		{
			return theirCity;
		}

		bool IsAlliancePossible(CityOpinion opinion, CityOpinion theirOpinion)
		{
			float reqAllianceInclination = Values.diplomacy.minimunAllianceInclinationNeeded;

			return opinion.allianceInclination > reqAllianceInclination && theirOpinion.allianceInclination > reqAllianceInclination && opinion.GetCurrentFeeling() == CityFeelings.Indifference && theirOpinion.GetCurrentFeeling() == CityFeelings.Love;
		}

		public override ITarget GetTarget()
		{
			return theirCity;
		}
	}
}
