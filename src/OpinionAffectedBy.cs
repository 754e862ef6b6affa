/// <summary>
/// Sources of opinion change; the explicit values leave gaps at 3, 5 and 6, so the numbers run 0 to
/// 2, then 4, then 7 to 17, with AfterWar last.
/// </summary>
public enum OpinionAffectedBy {
    BorderTransgression,    // 0
    BrokenAlliance,         // 1
    CommandmentViews,       // 2
    CreateAllianceCommandment = 4, // 4
    StopWarCommandment = 7,    // 7
    WageWarCommandment,        // 8
    WagedWarOnAllies,          // 9
    WagedWarOnUs,              // 10
    WarAmbition,               // 11
    Heckling,                  // 12
    Undefined,                 // 13
	DoctrineTraitDifference,   // 14
	DiplomaticRelations,       // 15
	StopAllianceCommandment,   // 16
    AfterWar,
}
