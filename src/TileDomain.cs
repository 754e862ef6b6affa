using System.Collections.Generic;
using ProtoBuf;
using Smooth.Algebraics;

/// <summary>
/// The hut tiles of a city: one centre tile per district, in district order. A hut tile is free,
/// taken by a follower's hut, or claimed for the hut being built. Map.CreateFollowerDomain lays
/// the tiles out.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class TileDomain
{
    [ProtoMember(1, AsReference = true)]
    private List<Tile> hutTiles = new List<Tile>();

    [ProtoMember(2, AsReference = true)]
    private List<Tile> takenTiles = new List<Tile>();

    [ProtoMember(3, AsReference = true)]
    private Tile constructionTile;

    /// <summary>
    /// The taken tiles as they were saved, until the whole save is read: an invisible death hut
    /// gives its tile back once more on load (DeathHut.OnDeserialized), though the heir who lives
    /// there took it after the hut first gave it back.
    /// </summary>
    private List<Tile> savedTakenTiles;

    public TileDomain()
    {
    }

    public TileDomain(IEnumerable<Tile> hutTiles)
    {
        this.hutTiles.AddRange(hutTiles);
    }

    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        savedTakenTiles = new List<Tile>(takenTiles);
    }

    /// <summary> Once a save is read, the tiles are taken as they were when it was saved. </summary>
    public void RestoreSavedTakenTiles()
    {
        if (savedTakenTiles == null)
            return;
        takenTiles.Clear();
        takenTiles.AddRange(savedTakenTiles);
        savedTakenTiles = null;
    }

    public bool AreThereAnyFreeHutTiles
    {
        get
        {
            foreach (var tile in hutTiles)
            {
                if (IsFree(tile))
                    return true;
            }
            return false;
        }
    }

    public IEnumerable<Tile> GetHutCenterTiles()
    {
        return hutTiles;
    }

    /// <summary> The district a hut tile belongs to; none for other tiles. </summary>
    public Option<int> DistrictTileIndex(Tile tile)
    {
        int index = hutTiles.IndexOf(tile);
        return index >= 0 ? Option.Some(index) : Option<int>.None;
    }

    /// <summary>
    /// Takes the given tile when it is a free hut tile, else the first free hut tile. Null when
    /// none is free.
    /// </summary>
    public Tile TakeFreeHutTile(Tile specificTile)
    {
        Tile tile = null;
        if (specificTile != null && hutTiles.Contains(specificTile) && IsFree(specificTile))
        {
            tile = specificTile;
        }
        else
        {
            foreach (var hutTile in hutTiles)
            {
                if (IsFree(hutTile))
                {
                    tile = hutTile;
                    break;
                }
            }
        }

        if (tile != null)
            takenTiles.Add(tile);
        return tile;
    }

    public void ReturnFreeHutTile(Tile tile)
    {
        takenTiles.Remove(tile);
    }

    /// <summary>
    /// Claims a free hut tile for the next hut to be built, so no follower moves in while it is
    /// being built. Null when none is free.
    /// </summary>
    public Tile ClaimConstructionHutTile()
    {
        foreach (var hutTile in hutTiles)
        {
            if (IsFree(hutTile))
            {
                constructionTile = hutTile;
                return hutTile;
            }
        }
        return null;
    }

    /// <summary> The hut is built: its tile is free for a follower. </summary>
    public void ReleaseConstructionTile()
    {
        constructionTile = null;
    }

    private bool IsFree(Tile tile)
    {
        return tile != constructionTile && !takenTiles.Contains(tile);
    }
}
