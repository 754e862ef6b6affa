/// <summary>
/// Height levels of the world that tile heights are compared against.
/// </summary>
public static class WorldHeight
{
    /// <summary> The strand: sea level. Tiles above it are land. </summary>
    public const Tile.Height Str = Tile.Height.BelowSea;
}
