using System.Collections.Generic;
using UnityEngine;

public class VolcanoGenerator : MonoBehaviour
{

    /// <summary>
    /// Turns up to count areas of the island Volcanic and sets island.isVolcanic once any area is
    /// placed.
    /// </summary>
    public void GenerateVolcanoes(Island island, int count, int size)
    {
        if (count > 0)
        {
            // Candidate start tiles, pre-sized to the island's tile count.
            var underWaterTiles = new List<Tile>(island.tiles.Count);

            island.FillListWithMainLandTiles(underWaterTiles);


            List<Tile> outchoosenAreaOfTiles = Memory.New<List<Tile>>();

            //remove any tiles that have flags 'isMountain' 'isRiver' 'isLake' or the type is anything else

            for (int i = 0; i < underWaterTiles.Count; i++)
            {
                Tile tile = underWaterTiles[i];

                if (tile.type == Tile.Type.Mountain ||
                    tile.type == Tile.Type.MountainEdge ||
                    tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake) ||
                    tile.type == Tile.Type.Ocean ||
                    tile.type == Tile.Type.Coast ||
                    tile.type == Tile.Type.CoastSeaEdge ||
                    tile.height == Tile.Height.BelowSea)
                {
                    // Stepping i back re-checks the element that shifted into slot i after Remove.
                    underWaterTiles.Remove(underWaterTiles[i]);
                    i--;
                }
            }


            // Each pass places at most one area and gets its own 10 tries, since attempts restarts
            // at 0.
            for (int v = 0; v < count; v++)
            {
                bool initialTilesFound = false;
                int attempts = 0;

                while (initialTilesFound == false)
                {
                    if (underWaterTiles.Count == 0)
                    {
                        //run out of valid tiles
                        Debug.LogErrorFormat("Generation of volcanic area was unsuccessful. No valid tiles remain.");
                        // Returns from the whole method, so any remaining volcanoes are skipped.
                        return;
                        //we are out of tiles to use so it's time to leave!
                    }

                    attempts++;

                    int index = UnityEngine.Random.Range(0, underWaterTiles.Count);

                    Tile originalTile = underWaterTiles[index];

                    int randMin = (size * 2);
                    int randMax = (size);
                    //choose area
                    AreaGenerator.instance.GetRandomArea(originalTile, island, outchoosenAreaOfTiles, randMin, randMax, true);
                    //make sure it's fairly large.
                    if (outchoosenAreaOfTiles.Count >= 10)
                    {
                        //bounds check
                        foreach (Tile tile in outchoosenAreaOfTiles)
                        {
                            // River, lake and mountain tiles inside the area keep their type.
                            if (!tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake) && tile.type != Tile.Type.Mountain && tile.type != Tile.Type.MountainEdge)
                            {
                                //volcano-ize
                                //start saving the original type when we switch it to volcanic
                                tile.adjacentTileType = tile.type;
                                tile.SetType(Tile.Type.Volcanic);
                                island.SetDirty(tile, Island.DirtyMode.All);
                            }
                        }

                        //mark the tile as volcanic so the civ knows to look for sulfur resource
                        island.isVolcanic = true;
                        initialTilesFound = true;//break out of the initial while loop
                    }
                    else
                    {
                        //remove it from the list to prevent checking it again
                        underWaterTiles.Remove(originalTile);
                        //if it fails too many times, just stop trying.

                        if (attempts >= 10)
                        {
                            Debug.LogErrorFormat("Generation of volcanic area was unsuccessful after {0} tries. Will not try again.", attempts);
                            // Leaves only this volcano's search; the for loop goes on to the next
                            // one.
                            break;
                        }

                    }

                    //no else here because we should let it keep trying until it's found a valid area.
                }
            }


        }
    }
}
