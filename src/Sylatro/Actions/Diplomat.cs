/*
 * Carries out a diplomat's visit between two cities. While time remains, the diplomat faces the
 * other diplomat and works. On completion it works in one of two modes. In alliance mode, both
 * cities' alliance inclination toward each other rises, and an alliance is formed if
 * IsAlliancePossible passes. Otherwise the other city's opinion of this city changes by
 * opinionIncreasePercent. In alliance mode, End resets this city's inclination to zero.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class Diplomat : SimpleFollowerAction
	{
		[ProtoMember(2)]
		ITarget target;
		[ProtoMember(3)]
		SimpleFollower other;
		[ProtoMember(5)]
		public City city;
		[ProtoMember(6)]
		public City otherCity;
		[ProtoMember(7)]
		public bool wantAlliance;
		/// <summary>
		/// Set and OnClear leave this value alone, so it carries over until
		/// SetNewOpinionIncreasePercent is called again.
		/// </summary>
		[ProtoMember(8)]
		public float opinionIncreasePercent;

		public Diplomat(){}

		public override SimpleFollowerActionType Type { get { return SimpleFollowerActionType.Diplomat; } }

		public Diplomat Set(City diplomatCity = null, City targetCity = null, ITarget target = null, 
			int timeUnitsAvailable = 0, bool skipIfFailure = false, SimpleFollower otherDiplomat = null, bool wantAlliance = true) {
			this.city = diplomatCity;
			this.otherCity = targetCity;
			this.target = target;
			this.skipIfFailure = skipIfFailure;
			this.other = otherDiplomat;
			this.wantAlliance = wantAlliance;
			SetTimeUnits(timeUnitsAvailable);
			return this;
		}

		public void SetNewOpinionIncreasePercent(float percent)
		{
			opinionIncreasePercent = percent;
		}

		public override void OnClear () {
			target = null;
			other = null;
			city = null;
			
			otherCity = null;
		}

		[ProtoBeforeSerialization]
		void OnSerialize() {
			if(target == null)
				target = null;
		}

		protected override Status Begin()
		{
			if(simpleFollower.followerAnimation)
				simpleFollower.followerAnimation.Work();
			return Status.Running;
		}

		public override Status Update()
		{
			FollowerAnimation anim = simpleFollower.followerAnimation;
			if(UpdateTimeUnits()){
				// Facing the other diplomat needs both a target and a partner; without one the
				// diplomat works without turning.
				if(target != null && other != null && anim)
					anim.LookToPoint( other.centerTile.point );
				if(anim)
					anim.Work();
				return Status.Running;
			}
			if ( anim ) {
				anim.Stop();
			}

			if(this.city != null && this.otherCity != null){
				if(wantAlliance){
					CityOpinion cityOpinion = this.city.cityRelations.GetOpinionByCity(this.otherCity);
					// Each city's opinion of the other is looked up separately; if either is
					// missing, the alliance step is skipped entirely.
					CityOpinion theirOpinion = this.otherCity.cityRelations.GetOpinionByCity(this.city);
					
					if(cityOpinion != null && theirOpinion != null){
						// Both sides gain inclination on every completed visit.
						cityOpinion.IncreaseAllianceInclination();
						theirOpinion.IncreaseAllianceInclination();
						if(IsAlliancePossible(cityOpinion, theirOpinion)){
							this.city.cityRelations.CreateAlliance(this.otherCity);
							if ( anim ) {
								anim.Success();
								return Status.Success;
							}
						} else {
							if ( anim ) {
								anim.Fail();
								return Status.Success;
							}
						}
					}
				} else {
					// Opinion mode changes only the other city's view of this city and records it
					// as a diplomatic change in recent history.
					CityOpinion otherCityOpinion = this.otherCity.cityRelations.GetOpinionByCity(this.city);
					if(otherCityOpinion != null){
						otherCityOpinion.ModifyOpinion(opinionIncreasePercent);
						otherCityOpinion.OnRecentHistoryChange(true, OpinionAffectedBy.DiplomaticRelations);
					}
				}	
			}

			if ( anim )
				anim.Success();
			return Status.Success;
		}

		protected override void End() {
			// Only this city's inclination is cleared; the other city keeps what this visit added.
			if(this.city != null && this.otherCity != null && wantAlliance){
                 CityOpinion cityOpinion = this.city.
                     cityRelations.GetOpinionByCity(this.otherCity);
                 if(cityOpinion != null)
                     cityOpinion.allianceInclination = 0f;
			}
		}

		public override object GetTargetObject()
		{
			return target;
		}

		bool IsAlliancePossible(CityOpinion opinion, CityOpinion theirOpinion)
		{
			// Both sides must reach the configured minimum: with a threshold of 3, two visits that
			// each add 1 from 0 are not enough, but a third can be.
			float traitDifferenceThreshold = Values.diplomacy.minimunAllianceInclinationNeeded;
			// The rule is deliberately one-sided: this city must feel Like while the other
			// feels Love.
			return opinion.allianceInclination >= traitDifferenceThreshold 
				&& theirOpinion.allianceInclination >= traitDifferenceThreshold
				&& opinion.GetCurrentFeeling() == CityFeelings.Like
				&& theirOpinion.GetCurrentFeeling() == CityFeelings.Love;
		}

		public override ITarget GetTarget ()
		{
			return target;
		}
	}
}
