using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tile tests and distances. Distances count whole grid cells: both tiles of a cell (x and x + 1
/// for an even x) are at the same place, as in the island's circle getters.
/// </summary>
public static class TileHelpers
{
    public static readonly Predicate<Tile> isWater = IsWater;
    public static readonly Predicate<Tile> isBelowSea = IsBelowSea;
    public static readonly Predicate<Tile> isCoastOrBelowSea = IsCoastOrBelowSea;

    /// <summary>
    /// Extra path cost of stepping onto this tile for the island's pathfinding; -1 is impassable,
    /// as is a cell of the island's grid that holds no tile. Rivers can be waded through at a cost.
    /// </summary>
    public static int GetCost(this Tile tile)
    {
        if (tile == null || !tile.IsWalkable())
            return -1;
        return tile.HasFlagAny(Tile.Flag.River) ? 1 : 0;
    }

    /// <summary> Rivers and lakes. </summary>
    public static bool IsWater(this Tile tile)
    {
        return tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake);
    }

    static bool IsBelowSea(Tile tile)
    {
        return tile.height <= Tile.Height.BelowSea;
    }

    public static bool IsCoastOrBelowSea(Tile tile)
    {
        return tile.type == Tile.Type.Coast || tile.type == Tile.Type.CoastSeaEdge || tile.type == Tile.Type.Ocean || IsBelowSea(tile);
    }

    /// <summary>
    /// Land that can be stood on: not sea, not the mountain itself (its edge is) and not a lake.
    /// Rivers can be waded through.
    /// </summary>
    public static bool IsWalkable(this Tile tile)
    {
        return !IsBelowSea(tile) && tile.type != Tile.Type.Mountain && !tile.HasFlagAny(Tile.Flag.Lake);
    }

    /// <summary>
    /// Walkable land that nothing stands on yet: no city, farm, obstruction or mountain edge and
    /// not the sea's edge.
    /// </summary>
    public static bool IsBuildable(this Tile tile)
    {
        return tile.IsWalkable() && !tile.isObstructed && !tile.IsCity()
            && tile.type != Tile.Type.Farm && tile.type != Tile.Type.FarmExtra
            && tile.type != Tile.Type.MountainEdge && tile.type != Tile.Type.CoastSeaEdge;
    }

    public static bool IsJungle(this Tile.Type type)
    {
        return type == Tile.Type.Jungle || type == Tile.Type.DryJungle;
    }

    /// <summary> The biomes a terraform project can turn into each other. </summary>
    public static bool IsTerraformable(Tile.Type type)
    {
        return type == Tile.Type.Desert || type == Tile.Type.Savannah || IsJungle(type);
    }

    public static bool IsTileTypeWordToPraise(Word word, Tile.Type type)
    {
        switch (word)
        {
            case Word.Desert:
                return type == Tile.Type.Desert;
            case Word.Savannah:
                return type == Tile.Type.Savannah;
            case Word.Jungle:
                return IsJungle(type);
            case Word.Ocean:
                return type == Tile.Type.Ocean || type == Tile.Type.CoastSeaEdge;
            case Word.Coast:
                return type == Tile.Type.Coast || type == Tile.Type.CoastSeaEdge;
            case Word.Volcanic:
                return type == Tile.Type.Volcanic;
            default:
                return false;
        }
    }

    public static void ClaimTiles(IEnumerable<Tile> tiles, bool claim)
    {
        foreach (var tile in tiles)
            tile.isClaimed = claim;
    }

    public static void ClearFlagOnTiles(IEnumerable<Tile> tiles, Tile.Flag flag)
    {
        foreach (var tile in tiles)
            tile.ClearFlag(flag);
    }

    public static void SetTilesToAvoidable(this IEnumerable<Tile> tiles)
    {
        foreach (var tile in tiles)
            tile.SetFlag(Tile.Flag.Avoid);
    }

    public static void RemoveAvoidableFlag(IEnumerable<Tile> tiles)
    {
        foreach (var tile in tiles)
            tile.ClearFlag(Tile.Flag.Avoid);
    }

    /// <summary>
    /// Steps on the tile grid: columns and rows apart, each tile column counting as one.
    /// </summary>
    public static int Distance(Tile a, Tile b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    /// <summary>
    /// Straight distance in cells, so a tile within a filled circle of radius r is at most r away.
    /// </summary>
    public static float RealDistanceFloat(Tile a, Tile b)
    {
        return Mathf.Sqrt(SqrCellDistance(a, b));
    }

    public static int RealDistance(this Tile a, Tile b)
    {
        return Mathf.CeilToInt(RealDistanceFloat(a, b));
    }

    /// <summary> Squared straight distance in cells. </summary>
    static int SqrCellDistance(Tile a, Tile b)
    {
        int dx = (a.x >> 1) - (b.x >> 1);
        int dy = a.y - b.y;
        return dx * dx + dy * dy;
    }
}
