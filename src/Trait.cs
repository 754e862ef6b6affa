/*
 * Defines trait alignment as neutral, positive or negative, and the kinds of bonus a trait can
 * carry, with Neutral and Unassigned as the zero values.
 */
using System;

[Serializable]
public enum TraitAlignment : int {
    Neutral, Positive, Negative
}

[Serializable]
public enum TraitBonusType : int {
	/// <summary>
	/// Being zero, Unassigned is what a default-initialized TraitBonusType field reads as.
	/// </summary>
	Unassigned,
	BabyMakingEfficiency,
    ChildMoveoutAge,
    BlockOwnwillSocialize,
    FollowerMaxAge,
    MaxChildrenAdjust,
	NeedFoodForHunger,
    GetFoodFromFarming,
    BabyMakingEfficincyMultiplePartner,
    SocialEfficiency,
    OpinionChangeOfOthersFrequancyInAges,
    GetFineResourcesAdjust,
    RestEfficiency,
    TradeDesire,
    ResourceAmountForWealth,
    CanFindFortunes,
    FaithEfficiency,
    MigratePriority,
    UnlikelyToPraise,
    WillHuntDangerousAnimals,
    BonusMetal,
    TrainingWarriorEfficiency,
    BonusHuntStrength,
    Twinsters,
    __NOT_USED__DontWantKids,
    RelationsWithOtherCities,  // One way hatred
    EsteemEfficiencyWhenPraising,
    CantStartWar,
    StaminaHit,
}
