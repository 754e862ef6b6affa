/// <summary>
/// Kinds of remnant, with NonSaveable as the zero value.
/// </summary>
public enum RemnantType {
	NonSaveable,
	MainBuilding,
	HarbourMain,
	HarbourWharf,
	District,
	Monument,
}
