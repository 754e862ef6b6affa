/*
 * Keeps the list of bonuses from a city's revealed traits and derives a flat set of adjustment
 * totals from it. The list is the only serialized state. CalculateAdjustments first resets every
 * total and then folds in each bonus by type, so it can run any number of times without double
 * counting. Callers either let AddTraitBonus recalculate on each add, or add several bonuses with
 * recalculation off and call CalculateAdjustments once afterwards.
 */
using ProtoBuf;
using System.Collections.Generic;
using UnityEngine;

[ProtoContract]
public class TraitBonuses {
	/// <summary>
	/// Order matters for bonus types that assign instead of add, because the last such bonus in the
	/// list sets the value.
	/// </summary>
	[ProtoMember(1, OverwriteList = true)]
	private List<TraitBonus> activeBonuses = new List<TraitBonus>();

	// Baby making
	public float BabyMakingSpeedAdjust { get; private set; }
	public float BabyMakingSpeedAdjustMultiple { get; private set; }

	public int ChildMoveoutAgeAdjust { get; private set; }
	public bool SocializeIsOwnWillBlocked { get; private set; }
	public int FollowerMaxAgeAdjust { get; private set; }
	public int MaxChildrenAdjust { get; private set; }

	public float NeedFoodAdjust { get; private set; }

	public int GatheredFoodAdjust { get; private set; }

	// Social
	public float SocialAmountAdjust { get; private set; }
	public int OpinionChangeFrequancyAdjust { get; private set; }

	// Resources
	public int GatherFineResourcesAdjust { get; private set; }
	public int RestTimeAdjust { get; private set; }
	public float TradeDesireAdjust { get; private set; }
	public int ResourceAmountTradeAdjust { get; private set; }
	public bool IsFortuneFinders { get; private set; }
	public int FortuneFinderAmount { get; private set; }
	public float FortuneFinderChance { get; private set; }

	// Faith
	public float FaithAdjust { get; private set; }
	public float MigratePriorityAdjust { get; private set; }
	public float UnlikelyPraiseChance { get; private set; }
	public bool UnlikleyToPraise { get; private set; }

	// Jobs
	public float HuntDangerousChance { get; private set; }
	public bool HuntsDangerous { get; private set; }
	public int MetalAdjust { get; private set; }
	public int WarriorTrainingAdjust { get; private set; }
	public int HuntStrengthAdjust { get; private set; }

	// Others
	public bool CanGetTwins { get; private set; }
	public float TwinChance { get; private set; }
	public bool CantReproduceOnOwn { get; private set; }
	public float RelationsAdjust { get; private set; }
	public float EsteemAdjust { get; private set; }
	public bool DontStartWars { get; private set; }
	public float StaminaWithChildrenAdjust { get; private set; }

	[ProtoAfterDeserialization]
	private void OnDeserialized() {
		if (activeBonuses == null)
			activeBonuses = new List<TraitBonus>();

		CalculateAdjustments();
	}

	/// <summary>
	/// With recalculateAdjustments false, the totals stay as they were until CalculateAdjustments
	/// is called.
	/// </summary>
	public void AddTraitBonus(TraitBonus bonus, bool recalculateAdjustments = true) {
		activeBonuses.Add(bonus);
		if (recalculateAdjustments) CalculateAdjustments();
	}

	/// <summary>
	/// Most numeric types add up; for example, ChildMoveoutAge bonuses of +2 and -1 give 1. Flags
	/// are assigned, so a later bonus of the same type overrides an earlier one.
	/// </summary>
	public void CalculateAdjustments() {
		ResetBonuses();
		foreach (TraitBonus bonus in activeBonuses) {
			switch (bonus.type) {
				case TraitBonusType.Unassigned:
					break;
				case TraitBonusType.BabyMakingEfficiency:
					BabyMakingSpeedAdjust += bonus.floatValue;
					break;
				case TraitBonusType.ChildMoveoutAge:
					ChildMoveoutAgeAdjust += bonus.intValue;
					break;
				case TraitBonusType.BlockOwnwillSocialize:
					SocializeIsOwnWillBlocked = bonus.boolValue;
					break;
				case TraitBonusType.FollowerMaxAge:
					FollowerMaxAgeAdjust += bonus.intValue;
					break;
				case TraitBonusType.MaxChildrenAdjust:
					MaxChildrenAdjust += bonus.intValue;
					break;
				case TraitBonusType.NeedFoodForHunger:
					NeedFoodAdjust += bonus.floatValue;
					break;
				case TraitBonusType.GetFoodFromFarming:
					GatheredFoodAdjust += bonus.intValue;
					break;
				case TraitBonusType.BabyMakingEfficincyMultiplePartner:
					BabyMakingSpeedAdjustMultiple += bonus.floatValue;
					break;
				case TraitBonusType.SocialEfficiency:
					SocialAmountAdjust += bonus.floatValue;
					break;
				case TraitBonusType.OpinionChangeOfOthersFrequancyInAges:
					OpinionChangeFrequancyAdjust += bonus.intValue;
					break;
				case TraitBonusType.GetFineResourcesAdjust:
					GatherFineResourcesAdjust += bonus.intValue;
					break;
				case TraitBonusType.RestEfficiency:
					RestTimeAdjust += bonus.intValue;
					break;
				case TraitBonusType.TradeDesire:
					TradeDesireAdjust += bonus.floatValue;
					break;
				case TraitBonusType.ResourceAmountForWealth:
					ResourceAmountTradeAdjust += bonus.intValue;
					break;
				// One bonus type can set several totals; CanFindFortunes reads all three value
				// fields.
				case TraitBonusType.CanFindFortunes:
					FortuneFinderAmount += bonus.intValue;
					FortuneFinderChance += bonus.floatValue;
					IsFortuneFinders = bonus.boolValue;
					break;
				case TraitBonusType.FaithEfficiency:
					FaithAdjust += bonus.floatValue;
					break;
				case TraitBonusType.MigratePriority:
					MigratePriorityAdjust += bonus.floatValue;
					break;
				case TraitBonusType.UnlikelyToPraise:
					UnlikelyPraiseChance += bonus.floatValue;
					UnlikleyToPraise = bonus.boolValue;
					break;
				case TraitBonusType.WillHuntDangerousAnimals:
					HuntDangerousChance += bonus.floatValue;
					HuntsDangerous = bonus.boolValue;
					break;
				case TraitBonusType.BonusMetal:
					MetalAdjust += bonus.intValue;
					break;
				case TraitBonusType.TrainingWarriorEfficiency:
					WarriorTrainingAdjust += bonus.intValue;
					break;
				case TraitBonusType.BonusHuntStrength:
					HuntStrengthAdjust += bonus.intValue;
					break;
				case TraitBonusType.Twinsters:
					TwinChance += bonus.floatValue;
					CanGetTwins = bonus.boolValue;
					break;
				// These four types assign rather than add, so only the last matching bonus counts.
				case TraitBonusType.RelationsWithOtherCities:
					RelationsAdjust = bonus.floatValue;
					break;
				case TraitBonusType.EsteemEfficiencyWhenPraising:
					EsteemAdjust = bonus.floatValue;
					break;
				case TraitBonusType.CantStartWar:
					DontStartWars = bonus.boolValue;
					break;
				case TraitBonusType.StaminaHit:
					StaminaWithChildrenAdjust = bonus.floatValue;
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Every total returns to zero or false except StaminaWithChildrenAdjust, whose baseline is 1.
	/// </summary>
	private void ResetBonuses() {
		BabyMakingSpeedAdjust = 0f;
		ChildMoveoutAgeAdjust = 0;
		SocializeIsOwnWillBlocked = false;
		FollowerMaxAgeAdjust = 0;
		MaxChildrenAdjust = 0;
		NeedFoodAdjust = 0;
		GatheredFoodAdjust = 0;
		BabyMakingSpeedAdjustMultiple = 0f;
		SocialAmountAdjust = 0f;
		OpinionChangeFrequancyAdjust = 0;
		GatherFineResourcesAdjust = 0;
		RestTimeAdjust = 0;
		TradeDesireAdjust = 0f;
		ResourceAmountTradeAdjust = 0;
		IsFortuneFinders = false;
		FortuneFinderAmount = 0;
		FortuneFinderChance = 0f;
		FaithAdjust = 0f;
		MigratePriorityAdjust = 0f;
		UnlikelyPraiseChance = 0f;
		UnlikleyToPraise = false;
		HuntsDangerous = false;
		HuntDangerousChance = 0f;
		MetalAdjust = 0;
		WarriorTrainingAdjust = 0;
		HuntStrengthAdjust = 0;
		CanGetTwins = false;
		TwinChance = 0;
		CantReproduceOnOwn = false;
		RelationsAdjust = 0f;
		EsteemAdjust = 0f;
		DontStartWars = false;
		StaminaWithChildrenAdjust = 1f;
	}
}
