/// <summary>
/// Three-way faith feeling: Faithful, Undecided or Faithless, numbered 0 to 2.
/// </summary>
public enum FaithFeeling : int {
    Faithful,
    Undecided,
    Faithless
}
