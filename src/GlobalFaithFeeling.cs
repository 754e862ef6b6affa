/// <summary>
/// Overall faith feelings, with None as zero and Cursed as four.
/// </summary>
public enum GlobalFaithFeeling : int {
    None = 0,
    Love = 1,
    Hate = 2,
    Indifference = 3,
    Cursed = 4,
}
