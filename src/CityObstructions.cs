/*
 * Tracks which tiles one city has marked as obstructed. Adding a tile sets its flag, and removing
 * it or clearing all of them resets the flag. The set is serialized with the city, so a loaded
 * city can still release exactly the tiles it claimed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using ProtoBuf;
using Smooth.Pools;

[Serializable]
[ProtoContract(AsReferenceDefault = true)]
public class CityObstructions
{
    [ProtoMember(1)]
    private HashSet<Tile> obstructedTiles = Memory.New<HashSet<Tile>>();

    public void AddObstructionTiles(ICollection<Tile> collection)
    {
        foreach (var tile in collection)
        {
            tile.isObstructed = true;
            AddObstructionTile(tile);
        }
    }

    /// <summary>
    /// Resets the flag on every tracked tile, including tiles whose flag was also set by other
    /// sources.
    /// </summary>
    public void ClearAllObstructions()
    {
        // Cleanup obstructed tiles
        foreach (var existingObsructedTile in obstructedTiles)
        {
            existingObsructedTile.isObstructed = false;
        }

        obstructedTiles.Clear();
    }

    public void AddObstructionTile(Tile tile)
    {
        if (!obstructedTiles.Contains(tile))
        {
            tile.isObstructed = true;
            obstructedTiles.Add(tile);
        }
    }

    public void AddObstructionAroundTile(Tile tile, int distance, Island island)
    {
        var tiles = ListPool<Tile>.Instance.Borrow();
        island.GetFilledCircle(tiles, tile.x, tile.y, distance);
        AddObstructionTiles(tiles);
        ListPool<Tile>.Instance.Release(tiles);
    }

    /// <summary>
    /// Tiles this city does not track keep their flag.
    /// </summary>
    public void RemoveObstruction(Tile tile)
    {
        if (obstructedTiles.Contains(tile))
        {
            tile.isObstructed = false;
            obstructedTiles.Remove(tile);
        }
    }

    public void RemoveObstructionTiles(ICollection<Tile> collection)
    {
        foreach (var tile in collection)
        {
            RemoveObstruction(tile);
        }
    }
}
