/*
 * Describes a follower-driven effort to turn the area around a city into a target biome. Create
 * picks a center tile on the border of the target biome inside the home city's influence and
 * gathers water source tiles. It then takes a filled circle around the center and rejects the
 * project when the circle is small or, for non-desert biomes, when no water was found. Afterwards,
 * energy is added to or removed from the area, UpdateWorkTiles refreshes the work tiles, and
 * CheckIfFinished compares the converted share with a threshold.
 */
using System.Collections.Generic;
using Smooth.Pools;
using UnityEngine;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class CityTerraformProject
{
    /// <summary>
    /// Every tile in the terraform circle; the constructor copies the input list.
    /// </summary>
    [ProtoMember(1)]
    public List<Tile> tiles { get; private set; }

    /// <summary>
    /// Stored by reference, not copied.
    /// </summary>
    [ProtoMember(2)]
    public List<Tile> waterSourceTiles { get; private set; }

    [ProtoMember(3)]
    public Tile centerTile { get; private set; }

    /// <summary>
    /// Random sample of tiles still to convert, refilled by UpdateWorkTiles.
    /// </summary>
    [ProtoMember(4)]
    public List<Tile> workTiles { get; private set; }

    [ProtoMember(5)]
    public bool IsFinished { get; private set; }

    [ProtoMember(6)]
    private Word produceBiomeWord;

    /// <summary>
    /// Empty constructor used when the project is deserialized.
    /// </summary>
    public CityTerraformProject() { }

    public CityTerraformProject(List<Tile> terraformTiles, List<Tile> waterSourceTiles, Tile centerTile, Word produceBiome)
    {
        tiles = new List<Tile>(terraformTiles.Count);
        tiles.AddRange(terraformTiles);
        this.waterSourceTiles = waterSourceTiles;
        this.centerTile = centerTile;
        SetTargetBiome(produceBiome);
        CreateWorkTiles();

        // If no random draw hit a convertible tile, the first tile in the circle that is not yet
        // of the target biome becomes the only work tile.
        if (workTiles.Count == 0)
        {
            workTiles.Add(tiles.Find((t) => !IsTargetBiomeType(produceBiome, t.type)));
        }
    }

    public static CityTerraformProject Create(Follower follower, Word targetBiome)
    {
        var fillTiles = Memory.New<List<Tile>>();
        var waterSourceTiles = Memory.New<List<Tile>>();
        Tile centerTile = null;

        // Scanning continues after the center is found, so water tiles across the whole influence
        // are collected; water is ignored when the target is desert.
        foreach (var tile in follower.homeCity.influence.tiles)
        {
            if (IsTargetBiomeType(targetBiome, tile.type) && (centerTile == null))
            {
                centerTile = FindTargetTile(tile, targetBiome);
            }
            else if (TileHelpers.IsWater(tile) && targetBiome != Word.Desert)
            {
                FindAndAddWaterTile(tile, waterSourceTiles);
            }
        }
        
        if (centerTile == null)
        {
            return null;
        }

        follower.island.GetFilledCircle(fillTiles, centerTile.x, centerTile.y, Values.follower.terraformArea);
        // Circles with fewer than 100 tiles are rejected.
        if (fillTiles.Count < 100)
        {
            return null;
        }
        
        CityTerraformProject terraformProject = new CityTerraformProject(fillTiles, waterSourceTiles, centerTile, targetBiome);

        // This check comes after construction, so a project built here can still be discarded.
        if ((targetBiome != Word.Desert) && (waterSourceTiles.Count == 0)) //desert should not be watered
        {
            return null;
        }

        return terraformProject;
    }

    /// <summary>
    /// Returns the first neighbor that is terraformable and not yet of the target biome, so the
    /// center sits on the border of the existing biome. Returns null when every neighbor already
    /// matches or cannot be terraformed.
    /// </summary>
    private static Tile FindTargetTile(Tile tile, Word targetBiome)
    {
        var neighbors = ListPool<Tile>.Instance.Borrow();
        tile.island.GetNeighbors(neighbors, tile.x, tile.y);
        foreach (var neighbor in neighbors)
        {
            if (!IsTargetBiomeType(targetBiome, neighbor.type) && TileHelpers.IsTerraformable(neighbor.type))
            {
                return neighbor;
            }
        }

        ListPool<Tile>.Instance.Release(neighbors);
        return null;
    }

    /// <summary>
    /// For a lake tile, the first close neighbor that is not a lake is also added as a source; the
    /// tile itself is always added.
    /// </summary>
    static void FindAndAddWaterTile(Tile tile, List<Tile> waterSourceTiles)
    {
        if (tile.HasFlagAll(Tile.Flag.Lake))
        {
            var neighbors = ListPool<Tile>.Instance.Borrow();
            tile.island.GetCloseNeighbors(neighbors, tile.x, tile.y);
            Tile closeWater = neighbors.Find((neighbor) => !neighbor.HasFlagAll(Tile.Flag.Lake));
            if (closeWater != null)
            {
                waterSourceTiles.Add(closeWater);
            }
            ListPool<Tile>.Instance.Release(neighbors);
        }

        waterSourceTiles.Add(tile);
    }

    public void SendBulletinMessage(City city)
    {
        BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Project,
                                                              KeyString.FromParams(new KeyString[]{
                                                                  KeyString.Key("BULLETIN_MSG_TERRAFORMSTART_TITLE")
                                                              }),
                                                              KeyString.FromParams(new KeyString[]{
                                                                  KeyString.Text(city.CityName),
                                                                  KeyString.Key("BULLETIN_MSG_TERRAFORMSTART_TEXT")}),
                                                              CommandmentManager.instance.GetWordSprite(produceBiomeWord),
                                                              BulletinBoard.instance.wordSpriteSize,
                                                              centerTile.SnapTo,
                                                              GlobalSFXStore.StoreUI.notificationNeutral,
															  BulletinMessage.MsgType.NotImportant
                                                             ));
    }

    /// <summary>
    /// The total is amount times the number of terraformable tiles, so 0.5 over 40 such tiles
    /// passes 20 to DrainEnergy, centered on the center tile.
    /// </summary>
    public void AddEnergyToTerraformArea(float amount)
    {
        var terraformTiles = ListPool<Tile>.Instance.Borrow();
        foreach (Tile tile in tiles)
        {
            if (TileHelpers.IsTerraformable(tile.type))
            {
                terraformTiles.Add(tile);
            }
        }

        centerTile.island.water.DrainEnergy(terraformTiles, amount * terraformTiles.Count, centerTile, NewWater.EnergyModifierID.Follower, false);
        ListPool<Tile>.Instance.Release(terraformTiles);
    }

    /// <summary>
    /// Works like the method above but passes true as the last DrainEnergy argument; jungle tiles
    /// are left out by default.
    /// </summary>
    public void RemoveEnergyFromTerraformArea(float amount, bool keepJungle = true)
    {
        var terraformTiles = ListPool<Tile>.Instance.Borrow();
        foreach (Tile tile in tiles)
        {
            if (keepJungle && TileHelpers.IsJungle(tile.type))
            {
                continue;
            }
            if (TileHelpers.IsTerraformable(tile.type))
            {
                terraformTiles.Add(tile);
            }
        }

        centerTile.island.water.DrainEnergy(terraformTiles, amount * terraformTiles.Count, centerTile, NewWater.EnergyModifierID.Follower, true);
        ListPool<Tile>.Instance.Release(terraformTiles);
    }

    public void SetTargetBiome(Word biome)
    {
        produceBiomeWord = biome;
    }

    public Word GetTargetBiome()
    {
        return produceBiomeWord;
    }

    /// <summary>
    /// Counts target-biome and farm tiles; 62 of 100 against a threshold of 0.6 gives 0.62 and
    /// finishes. The comparison is strict, so exactly reaching the threshold is not enough.
    /// </summary>
    public bool CheckIfFinished()
    {
        int biomeCount = 0;
        for(int i = 0; i < tiles.Count; i++)
        {
            if (IsTargetBiomeType(produceBiomeWord, tiles[i].type) || (tiles[i].type == Tile.Type.Farm))
            {
                biomeCount++;
            }
        }

        IsFinished = (float)biomeCount/(float)tiles.Count > Values.follower.terraformProjectFinishedPercentage;
        return IsFinished;
    }

    public void UpdateWorkTiles()
    {
        if (workTiles != null)
        {
            for (int i = 0; i < workTiles.Count; i++)
            {
                // Drops claimed tiles and tiles already converted; the index steps back so the
                // element that shifted into place is checked too.
                if (workTiles[i].isClaimed || IsTargetBiomeType(produceBiomeWord, workTiles[i].type))
                {
                    workTiles.RemoveAt(i);
                    i--;
                }
            }

            CreateWorkTiles();
        }
        else
        {
            CreateWorkTiles();
        }
    }
        

    private void CreateWorkTiles()
    {
        // The target is three tiles per follower slot; when the list is already at or above it,
        // nothing is added.
        int newWorkTilesCount = Values.map.followerCap * 3;
        if (workTiles == null)
        {
            workTiles = new List<Tile>(newWorkTilesCount);
        }
        else if (workTiles.Count >= newWorkTilesCount)
        {
            return;
        }

        int i, randIndex;
        // Makes that many random draws with replacement over the whole circle and keeps each
        // terraformable, unconverted tile drawn, so duplicates can occur.
        for (i = 0; i < newWorkTilesCount; i++)
        {
            randIndex = Random.Range(0, tiles.Count);
            Tile tile = tiles[randIndex];
            if (TileHelpers.IsTerraformable(tile.type) && !IsTargetBiomeType(produceBiomeWord, tile.type))
            {
                workTiles.Add(tile);
            }
        }
    }

    /// <summary>
    /// Jungle accepts both dry and normal jungle; any other word matches no tile type, so every
    /// tile counts as unconverted.
    /// </summary>
    private static bool IsTargetBiomeType(Word produceBiomeWord, Tile.Type tileType)
    {
        switch (produceBiomeWord)
        {
            case Word.Desert:
                return tileType == Tile.Type.Desert;
            case Word.Savannah:
                return tileType == Tile.Type.Savannah;
            case Word.Jungle:
                return (tileType == Tile.Type.DryJungle || tileType == Tile.Type.Jungle);
            default: break;
        }
        return false;
    }
}
