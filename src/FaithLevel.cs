/// <summary>
/// Three faith levels, with Indifferent as the default zero value.
/// </summary>
public enum FaithLevel : int {
	Indifferent,
	Faithful,
	Faithless
}
