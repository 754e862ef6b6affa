/// <summary>
/// Lists seven reasons for war; Count equals seven.
/// </summary>
public enum ReasonForWar : int {
	Resources,
	Hate,
	BorderControl,
	Ambition,
	Religion,
	HelpingAllies,
	Heckling,
	Count,
}
