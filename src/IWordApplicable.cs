/// <summary>
/// Tests whether a given Word applies to the implementing object.
/// </summary>
public interface IWordApplicable {
	bool IsApplicable(Word word);
}
