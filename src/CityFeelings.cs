/// <summary>
/// Ranks feelings from Love (0) through Indifference (2) to Hate (4).
/// </summary>
public enum CityFeelings : int {
    Love = 0,
    Like = 1,
    Indifference = 2,
    Dislike = 3,
    Hate = 4
}
