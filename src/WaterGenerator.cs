/*
 * Shapes an island's water layout during generation. It marks tiles on the boundary of mountain
 * areas as MountainEdge, turns the land-sea boundary into CoastSeaEdge with a radius-2 Coast band
 * around it, and starts rivers from shuffled mountain-edge tiles before running the water burst.
 * On load only the mountain-edge list is rebuilt, since tile types come from the save. It needs
 * Island's tiles2D, so it runs after the island mesh exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;

[AddComponentMenu("Island/Generator/Water")]
[RequireComponent(typeof(Island))]
public class WaterGenerator : MonoBehaviour
{
    /// <summary>
    /// Shuffled tiles on the edges of mountain areas, used as river sources.
    /// </summary>
    private List<Tile> _mountainEdgeTiles;
    private Island _island;

    private void PopulateMountainEdgeTiles()
    {
        var map = _island.tiles2D;

        var width = map.Width;
        var height = map.Height;
        // Mask with one flag per grid cell: true for mountain cells, false for empty cells.
        var tilemap = new bool[map.Count];
        for (var i = 0; i < tilemap.Length; i++)
        {
            var tile = map[i];
            if (tile == null)
                continue;
            tilemap[i] = tile.type == Tile.Type.Mountain || tile.type == Tile.Type.MountainEdge;
        }

        var edges = MarchingSquares.FindEdges(tilemap, width, height);

        _mountainEdgeTiles = new List<Tile>();
        foreach (var edge in edges)
        {
            _mountainEdgeTiles.Reserve(edge.Count);
            foreach (var point in edge)
            {
                var tile = map[point];
                _mountainEdgeTiles.Add(tile);
            }
        }
        // Shuffled so rivers start at random points along the mountains.
        _mountainEdgeTiles.Shuffle();
    }

    public void GenerateRivers(int count)
    {
        if (!_island.water)
            return;

        var values = Values.water;
        // Count is checked first, so an empty list ends the loop without decrementing; each river
        // takes the first edge tile not already flagged River.
        while (_mountainEdgeTiles.Count > 0 && count-- > 0)
        {
            // find a tile without a river
            var tile = _mountainEdgeTiles.Find(t => !t.HasFlagAll(Tile.Flag.River));
            _island.water.AddRiver(values.riverWater.RandomValue(), tile);
        }
    }

    public IEnumerator GenerateCoroutine()
    {
        PopulateMountainEdgeTiles();
        // Every mountain boundary tile becomes MountainEdge, including former Mountain tiles.
        foreach (var tile in _mountainEdgeTiles)
        {
            tile.SetType(Tile.Type.MountainEdge);
        }

        var tiles = _island.tiles2D;
        var tileCount = tiles.Count;
        var tilemap = new bool[tileCount];
        for (var i = 0; i < tileCount; i++)
        {
            var tile = tiles[i];
            if (tile == null)
                continue;
            // Land is any cell not below sea level, so the traced edges are the island shorelines.
            tilemap[i] = tile.height != Tile.Height.BelowSea;
        }

        var islandEdges = MarchingSquares.FindEdges(tilemap, tiles.Width, tiles.Height);

        foreach (var tileList in islandEdges)
        {
            foreach (var point in tileList)
            {
                var tile = tiles[point];
                // Shoreline tiles become CoastSeaEdge unless they are mountain or carry river or
                // lake.
                if (tile.type != Tile.Type.Mountain && !tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake))
                {
                    tile.SetType(Tile.Type.CoastSeaEdge);
                }
                var neighbours = ListPool<Tile>.Instance.Borrow();
                IslandGetters.GetFilledCircle(_island, neighbours, point.x, point.y, 2);
                foreach (var nTile in neighbours)
                {
                    // Tiles within radius 2 become Coast unless they are mountain, already
                    // CoastSeaEdge, or river or lake.
                    if (nTile.type != Tile.Type.Mountain && nTile.type != Tile.Type.CoastSeaEdge &&
                        !nTile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake))
                    {
                        nTile.SetType(Tile.Type.Coast);
                    }
                }
                ListPool<Tile>.Instance.Release(neighbours);
            }
        }

        var values = Values.water;

        // generate rivers
        GenerateRivers(values.riverCount.RandomValue());

        // Settles the water after the rivers are placed.
        if (_island.water)
            yield return _island.water.InitialBurstCoroutine(values.waterIterations);
    }

    public void OnDeserialized()
    {
        PopulateMountainEdgeTiles();
    }

    void Awake()
    {
        _island = GetComponent<Island>();
    }
}
