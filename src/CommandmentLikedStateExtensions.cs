/*
 * Two CommandmentLikeState values count as similar only when they are equal.
 */
using static CityFaith;

public static class CommandmentLikedStateExtensions
{
    public static bool IsSimilar(this CommandmentLikeState source, CommandmentLikeState other)
    {
        return (source == other);
    }
}
