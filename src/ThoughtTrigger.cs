/// <summary>
/// Lists triggers for thoughts, grouped by the comments into migration, frustration, refusal, anger
/// and sadness, followed by war, alliance, trade, monument, festival, city and hunting triggers;
/// Unassigned is zero and the rest are numbered in order with no explicit values, so inserting an
/// entry shifts every later number.
/// </summary>
public enum ThoughtTrigger : int {
    Unassigned,
    // Migrate triggers
    WantBuildCityNoMetal,
    WantMigrateOceanNoFood,
    WantMigrateTimerBlocks,
    WantMigrateOceanTooOld,
    ExcitedOceanJourney,
    GodIsAbsent,
    LonelyGivingUp,
    CannibalizeSoon,
    MurderSoon,
    // Frustration triggers
    SafetyFrustration,
    EsteemFrustration,
    SurplusFrustration,
    SocialFrustration,
    // refuse follow commandment
    RefuseFollowingCommandment,
    OverpopulatedCity,
    // Angry
    MurderedNeighbourBecauseGod,
    MurderedNeighbourBecauseSafety,
    AteNeighbourBecauseGod,
    // Sad
    SadNeighbourDeathLion,
    SadNeighbourDeathHyena,
    SadNeighbourDeathHippo,
    SadNeighbourDeathCannibalized,
    SadNeighbourDeathMurdered,
    SadNeighbourDeathStarved,
    GearingForWar,
    WantWarButTrusting,
    WantWarNotEnoughWarriors,
    WantWarNotConfident,
    GearingForAlliance,
    WantTradeNoPartner,
    CanBuildMonumentButNotFaithful,
    WantFestivalButUnfaithful,
    AmazingCity,
    HuntDangerousReckless,
    SadNeighbourDeathWar
}
