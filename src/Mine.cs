/*
 * Tracks a mine built on an ore deposit. It links the ore, island and map, derives the dominant
 * overgrowth of the surrounding biome tiles, and keeps the chunk reservations that workers draw
 * on. Workers reserve chunks, call Work once per time unit and hand back unused time. AgeUpdate
 * refreshes the overgrowth and counts the threat down, while Raze, UnRaze and destroyMine move the
 * ore between building states. After loading, OnDeserialized must run to restore the unsaved map
 * link.
 */
using ProtoBuf;
using Smooth.Pools;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AsReferenceDefault makes protobuf-net write Mine instances as tracked references, so several
/// objects that point at the same mine load back as one shared instance. The ProtoMember numbers
/// are the keys in save data and must stay fixed for old saves to load.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Mine : ITarget, IWorkable, IWordApplicable, IDangerous, IClaimable
{
    [ProtoMember(1)] public Ore ore;

    [ProtoMember(10)]
    public Tile.Overgrowth overgrowth { get; private set; }

    [ProtoMember(4)]
    private int _reservedWorkTime;

    [ProtoMember(7)]
    public bool isRaized = false;

    [ProtoMember(12)]
    public int raizeTimer;

    [ProtoMember(8)]
    public Island island = null;

    [ProtoMember(11)]
    private int threat = 0;

    [ProtoMember(9)]
    public List<Tile> neighborTiles = Memory.New<List<Tile>>();

    public Map map;

    private Dictionary<Tile.Overgrowth, int> domination = Memory.New<Dictionary<Tile.Overgrowth, int>>();

    /// <summary>
    /// This flag is not saved, so it is false on every freshly loaded instance; it lets
    /// OnDeserialized run its setup only once per load.
    /// </summary>
    private bool deserializeInit = false;

    public Mine()
    {
    }

    public Mine(Ore setOre, Island setIsland, Map setMap)
    {
        ore = setOre;
        island = setIsland;
        map = setMap;
        ore.hasMine = true;
        ore.mine = this;

        var centerNeighbors = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
        // The rectangle starts two columns left of the center, with that x rounded down to an even
        // number by clearing its lowest bit, and one row lower in y; it spans 6 by 3 tiles. For
        // example, center (7, 10) gives a start of (5 & ~1 = 4, 9), and center (8, 10) gives a
        // start x of 6.
        IslandGetters.GetFilledRectangle(island, centerNeighbors, (centerTile.x - 2) & ~1, centerTile.y - 1, 6, 3);

        var neighbors = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
        // The close neighbors of each rectangle tile are merged into neighborTiles. Duplicates are
        // skipped through Contains, and only tiles with isBiomeType are kept. The same scratch
        // list is cleared and reused on every pass.
        foreach (Tile tile in centerNeighbors)
        {
            neighbors.Clear();
            IslandGetters.GetCloseNeighbors(island, neighbors, tile.x, tile.y);

            foreach (Tile neighbor in neighbors)
            {
                if (!neighborTiles.Contains(neighbor) && neighbor.isBiomeType)
                {
                    neighborTiles.Add(neighbor);
                }
            }
        }

        ListPool<Tile>.Instance.Release(centerNeighbors);
        ListPool<Tile>.Instance.Release(neighbors);

        DeterminePredominantBiome();

        // The first-mine callback and the whole-building state apply only when the ore has not had
        // a mine. destroyMine clears hadMine, so a mine built after a destruction takes this
        // branch again.
        if (!ore.hadMine)
        {
            ore.OnFirstMineBuilt();
            CreateMineShaft(centerTile.x, centerTile.y);
        }
    }

    /// <summary>
    /// How many chunks can be taken from this ore right now?
    /// </summary>
    public int availableWorkTime
    {
        get
        {
            return ore.chunks - reservedWorkTime;
        }
    }

    /// <summary>
    /// How many chunks have been reserved for jobs?
    /// </summary>
    public int reservedWorkTime
    {
        get
        {
            return _reservedWorkTime;
        }
        set
        {
            // Every assignment is clamped into 0..ore.chunks, so callers can add or subtract
            // freely. With 5 chunks, setting 7 stores 5 and setting -2 stores 0.
            _reservedWorkTime = Mathf.Clamp(value, 0, ore.chunks);
        }
    }

    public Tile centerTile
    {
        get
        {
            return ore.centerTile;
        }
    }

    #region IClaimable implementation

    public bool isClaimed
    {
        get
        {
            return ore.isClaimed;
        }

        set
        {
            ore.isClaimed = value;
        }
    }

    #endregion IClaimable implementation

    #region IDangerous implementation

    public bool IsDangerous
    {
        get
        {
            return threat > 0;
        }
    }

    #endregion IDangerous implementation

    public void AgeUpdate()
    {
        DeterminePredominantBiome();
        UpdateThreat();
    }

    private void DeterminePredominantBiome()
    {
        domination.Clear();
        foreach (var tile in neighborTiles)
        {
            if (domination.ContainsKey(tile.overgrowth))
            {
                domination[tile.overgrowth]++;
            }
            else
            {
                domination.Add(tile.overgrowth, 1);
            }
        }

        overgrowth = Tile.Overgrowth.None;
        int value = 0;
        foreach (var kvp in domination)
        {
            // The comparison is strict, so an overgrowth with an equal count does not replace an
            // earlier pick. Ties go to whichever entry the dictionary enumerates first, and with
            // no neighbor tiles the result stays None.
            if (kvp.Value > value)
            {
                value = kvp.Value;
                overgrowth = kvp.Key;
            }
        }
        domination.Clear();
    }

    public void destroyMine()
    {
        ore.SetMineBuildingState(MineBuildingState.NoBuilding);
        ore.hasMine = false;
        ore.hadMine = false;
        ore.mine = null;
    }

    public void OnDeserialized(Map setMap)
    {
        if (deserializeInit) return;
        deserializeInit = true;
        map = setMap;
        CreateMineShaft(centerTile.x, centerTile.y);
        if (!isRaized)
        {
            ore.hasMine = true;
        }
        DeterminePredominantBiome();
    }

    public bool CanBeWorkedByOvergrowth()
    {
        return ore.centerTile.overgrowth != Tile.Overgrowth.Extreme || TechTree.Bonuses.AllowedJungleMining();
    }

    public int ReserveWorkTime(int maxTime)
    {
        // The grant is capped by free chunks. With 10 chunks, 4 reserved and a request of 8, the
        // call returns 6 and the reservation becomes 10.
        int reserved = Mathf.Min(maxTime, availableWorkTime);
        reservedWorkTime += reserved;
        return reserved;
    }

    public bool Work()
    {
        // The chunk is removed before the reservation shrinks, so the setter clamps the
        // reservation against the already reduced chunk count. The return value tells the worker
        // whether chunks remain.
        ore.AddChunks(-1); // did a time unit of work in the mine
        reservedWorkTime--;
        return ore.chunks > 0;
    }

    public void ReturnWorkTime(int workTime)
    {
        if (workTime == 0)
        {
            return;
        }
        // The reservation drops by the unused amount, floored at 0 and capped at the current
        // chunks. For example, 5 reserved minus 3 returned leaves 2.
        int value = Mathf.Min(Mathf.Max(reservedWorkTime - workTime, 0), ore.chunks);
        reservedWorkTime = value;
    }

    public void Raze()
    {
        ore.SetMineBuildingState(MineBuildingState.DestroyedBuilding);
        // The ore stays linked to this mine and hasMine is left untouched, so UnRaze can restore
        // the mine later. raizeTimer restarts from zero.
        ore.mine = this;
        isRaized = true;
        raizeTimer = 0;
    }

    public void UnRaze()
    {
        ore.SetMineBuildingState(MineBuildingState.WholeBuilding);
        ore.hasMine = true;
        isRaized = false;
    }

    private void CreateMineShaft(int tileX, int tileY)
    {
        ore.SetMineBuildingState(MineBuildingState.WholeBuilding);
    }

    public void ShowFireParticles(bool show)
    {
        ore.ShowFireParticles(show);
    }

    public bool IsApplicable(Word word)
    {
        switch (word)
        {
            case Word.Savannah:
                return ore.centerTile.type == Tile.Type.Savannah;

            case Word.Desert:
                return ore.centerTile.type == Tile.Type.Desert;

            case Word.Jungle:
                return ore.centerTile.type.IsJungle();

            default:
                return ore.oreType.ToWord() == word;
        }
    }

    #region Threat

    /// <summary>
    /// Set this as a threat so followers are reluctant to work on it.
    /// </summary>
    public void SetAsThreat()
    {
        // Each AgeUpdate lowers this countdown by one. With scaredForAges set to 3, the mine
        // reports as dangerous for three age updates.
        threat = Values.follower.scaredForAges;
    }

    /// <summary>
    /// Called in AgeUpdate(). Makes this unthreatening after a while.
    /// </summary>
    public void UpdateThreat()
    {
        threat = Mathf.Max(threat - 1, 0);
    }

    #endregion

    public enum MineBuildingState
    {
        NoBuilding,
        WholeBuilding,
        DestroyedBuilding
    }
}
