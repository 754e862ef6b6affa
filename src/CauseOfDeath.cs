/// <summary>
/// Enumerates causes of death, with Unassigned as zero and Count ending the list.
/// </summary>
public enum CauseOfDeath : int {
	Unassigned,
	OldAge,
	NoFood,
	Drowned,
	HomehutFlood,
	NotAllowedToEat,

	Cannibalized,
	CantGoAnywhere,
	KilledByLion,
	KilledByHyena,
	KilledByHippo,
	KilledByFollower,
	KilledByWar,
	Loneliness,
	Count,
}
