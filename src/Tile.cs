using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// One triangle of an island mesh. Each grid cell of an island holds two tiles side by side, at
/// x = 2 * column and 2 * column + 1. The corners, centre, index and island are not saved; the
/// island rebuilds them from its meshes after loading. Type and flags are mirrored in the island's
/// tileTypes and tileFlags arrays, so they only change through SetType, SetFlag and ClearFlag.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Tile : ITarget, IClaimable
{
    public enum Type
    {
        Empty,
        Regular,
        Ocean,
        Coast,
        CoastSeaEdge,
        Desert,
        Savannah,
        DryJungle,
        Jungle,
        Volcanic,
        Mountain,
        MountainEdge,
        Farm,
        FarmExtra,
        MineFloor,
        MineWall
    }

    /// <summary>
    /// Declaration order is a ranking (lower is deeper), and Lowland and Highland are 0 and 1, the
    /// only heights that water distances spread over.
    /// </summary>
    public enum Height
    {
        DeepWater = -2,
        BelowSea = -1,
        Lowland = 0,
        Highland = 1,
        Mountain = 2,
        MountainRock = 3
    }

    [Flags]
    public enum Flag
    {
        River = 1 << 0,
        Lake = 1 << 1,
        DryRiver = 1 << 2,
        City = 1 << 3,
        Avoid = 1 << 4
    }

    /// <summary>
    /// How overgrown the vegetation of a tile is: savannah slightly, dry jungle moderately and
    /// jungle extremely.
    /// </summary>
    public enum Overgrowth
    {
        None,
        Slight,
        Moderate,
        Extreme
    }

    [ProtoMember(1)] public int x;
    [ProtoMember(2)] public int y;
    [ProtoMember(3)] public int meshIndex;
    [ProtoMember(4)] public int vertexIndex;
    [ProtoMember(5)] public int isleIndex;
    [ProtoMember(6)] public Height height;
    [ProtoMember(7)] public Type type { get; private set; }
    [ProtoMember(8)] public Flag flags { get; private set; }
    [ProtoMember(9)] public bool isClaimed { get; set; }
    [ProtoMember(10)] public bool isObstructed;
    [ProtoMember(11)] public bool terraformed;
    /// <summary> The type a tile had before it turned volcanic. </summary>
    [ProtoMember(12)] public Type adjacentTileType;

    /// <summary> Index in the island's tiles list. </summary>
    public int index;
    public Vector3 a, b, c;
    /// <summary> Centre of the triangle. </summary>
    public Vector3 point;
    public Island island;

    public Tile centerTile { get { return this; } }

    public bool OnMainLand { get { return island.TileIsOnMainLand(this); } }

    public float Energy { get { return island.water.GetEnergyFor(this); } }

    public int DistanceFromWater { get { return island.water.GetDistanceFromWaterFor(this); } }

    /// <summary> Desert, savannah and both jungles: the biomes that water moves tiles between. </summary>
    public bool isBiomeType
    {
        get { return type == Type.Desert || type == Type.Savannah || type == Type.DryJungle || type == Type.Jungle; }
    }

    public Overgrowth overgrowth
    {
        get
        {
            switch (type)
            {
                case Type.Savannah:
                    return Overgrowth.Slight;
                case Type.DryJungle:
                    return Overgrowth.Moderate;
                case Type.Jungle:
                    return Overgrowth.Extreme;
                default:
                    return Overgrowth.None;
            }
        }
    }

    /// <summary>
    /// Returns whether the type changed, so callers can step a tile until it settles.
    /// </summary>
    public bool SetType(Type newType)
    {
        if (type == newType)
            return false;

        type = newType;
        if (island != null && island.tileTypes != null)
            island.tileTypes[index] = newType;
        return true;
    }

    public void SetFlag(Flag flag)
    {
        SetFlags(flags | flag);
    }

    public void ClearFlag(Flag flag)
    {
        SetFlags(flags & ~flag);
    }

    private void SetFlags(Flag newFlags)
    {
        flags = newFlags;
        if (island != null && island.tileFlags != null)
            island.tileFlags[index] = newFlags;
    }

    public bool HasFlagAll(Flag flag)
    {
        return (flags & flag) == flag;
    }

    public bool HasFlagAny(Flag flag)
    {
        return (flags & flag) != 0;
    }

    public bool HasAnyFlag()
    {
        return flags != 0;
    }

    public bool IsCity()
    {
        return HasFlagAny(Flag.City);
    }

    public bool ShouldAvoid()
    {
        return HasFlagAny(Flag.Avoid);
    }

    /// <summary>
    /// True when an ore of the map covers this tile.
    /// </summary>
    public bool HasOre()
    {
        var map = Map.current;
        if (map == null)
            return false;
        return CoveredByOre(map.metalOres) || CoveredByOre(map.gemOres) || CoveredByOre(map.goldOres) || CoveredByOre(map.obsidianOres);
    }

    private bool CoveredByOre(List<Ore> ores)
    {
        for (int i = 0; i < ores.Count; i++)
        {
            var ore = ores[i];
            var center = ore.centerTile;
            // An ore covers at most the cells next to its centre (see Map.GenerateOre).
            if (center.island != island || Math.Abs(center.y - y) > 1 || Math.Abs((center.x >> 1) - (x >> 1)) > 1)
                continue;
            if (center == this || (ore.rectangleList != null && ore.rectangleList.Contains(this)))
                return true;
        }
        return false;
    }

    public void SnapTo()
    {
        var cameraInstance = CameraController.instance;
        if (cameraInstance != null) cameraInstance.TeleportTo(point);
    }
}
