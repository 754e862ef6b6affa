/// <summary>
/// Bit flags: None is 0, Add is bit 0 and Subtrakt is bit 1.
/// </summary>
public enum Prefix : int {
	None,
	Add = (1 << 0),
	Subtrakt = (1 << 1),
}
