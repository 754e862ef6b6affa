/*
 * Places decorative filler huts on free tiles around a city centre. Each hut is grouped under its
 * nearest obstruction tile so huts can be shown, hidden or destroyed per tile. SpawnHuts first
 * removes all previous groups, makes one empty group for each given obstruction tile, and collects
 * the ring of tiles around the centre. It drops obstructed tiles from that ring, then spawns
 * inactive huts on a share of the rest and marks those tiles as obstructed.
 * ActivateFillerHutGroupByParentTile later reveals or hides one group at a time.
 */
using System.Collections.Generic;
using Smooth.Collections;
using UnityEngine;

public class FillerHuts : MonoBehaviour {
    [SerializeField]
    private Transform fillerParent;

    public City city;

    /// <summary>
    /// The group is serialized with protobuf-net as a reference, so instances shared between places
    /// stay shared after deserialization.
    /// </summary>
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    private class FillerHutTileGroup {
        [ProtoBuf.ProtoMember(1)]
        public List<GameObject> fillerHuts = Memory.New<List<GameObject>>();
        [ProtoBuf.ProtoMember(2)]
        public List<Tile> tiles = Memory.New<List<Tile>>();
        [ProtoBuf.ProtoMember(3)]
        public bool active;

        /// <summary>
        /// The group is marked active only when it has at least one hut and is being shown.
        /// </summary>
        public void HideHuts( bool p_hide = true ) {
            this.active = this.fillerHuts.Count > 0 && !p_hide;
            for (int i = 0; i < fillerHuts.Count; i++) {
                fillerHuts[i].SetActive( !p_hide );
            }
        }

        /// <summary>
        /// Destroys the hut objects and empties the list but keeps the group's tile list.
        /// </summary>
        public void DestroyHuts() {
            this.active = false;
            for (int i = 0; i < fillerHuts.Count; i++) {
                Object.Destroy( fillerHuts[i] );
            }
            fillerHuts.Clear();
        }
    }

    [SerializeField]
    private List<GameObject> fillerHutVariants = Memory.New<List<GameObject>>();

    /// <summary>
    /// Keyed by obstruction tile, each value holds the huts that lie closer to that tile than to
    /// any other key.
    /// </summary>
    private ProtoWrap.Dictionary<Tile, FillerHutTileGroup> tileGroups = new ProtoWrap.Dictionary<Tile, FillerHutTileGroup>( );

    public void SpawnHuts( Tile centerTile, List<Tile> obstructionTiles ) {
        MapValues values = Values.map;
        Island island = city.island;

        // Old huts are destroyed before their groups are dropped, so no hut objects are left
        // without a group.
        RemoveFillerGroups();

        //Create new filler hut groups
        for (int i = 0; i < obstructionTiles.Count; i++) {
            this.tileGroups.Add( obstructionTiles[i], Memory.New<FillerHutTileGroup>() );
        }

        // The tile list is borrowed from a pool and handed back at the end of the method.
        var tiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();

        //First, let's go through all tiles and build up a list of obstructionLand.
        IslandGetters.GetDonut( island, tiles, centerTile.x, centerTile.y,
            values.fillerHutClearDistanceCenter, values.cityBoundariesCircle - values.fillerHutSpawnAreaReduction );

        //Then, remove all obstructed tiles
        for (int i = 0; i < tiles.Count; i++) {
            var tile = tiles[i];
            if (tile.isObstructed) {
                // Stepping the index back after RemoveAt keeps the next tile from being skipped.
                tiles.RemoveAt( i-- );
            }
        }

        //Next, let's use the land to place filler huts on it.
        int fillerHutAmount = (int)( tiles.Count * values.fillerHutSaturation );

        if (fillerHutAmount > 0) {
            for (int i = 0; i < fillerHutAmount; i++) {
                var tile = tiles.TakeRandom();
                // Huts start hidden and appear when their group is activated. Each used tile is
                // also registered with the city's obstructions.
                this.SpawnRandomFillerHutAtTile( tile, false );
                city.obstructions.AddObstructionTile( tile );
            }
        }

        Smooth.Pools.ListPool<Tile>.Instance.Release( tiles );
    }

    public void ActivateFillerHutGroupByParentTile( Tile parentTile, bool activate ) {
        if (this.tileGroups.ContainsKey( parentTile )) {
            this.tileGroups[parentTile].HideHuts( !activate );
        }
    }


    /// <summary>
    /// Chooses a random prefab variant and turns it by 0, 90, 180 or 270 degrees, because
    /// Random.Range with ints excludes 4. The hut joins the group of its nearest obstruction tile,
    /// and its tile is marked as obstructed. Groups must already exist when this is called.
    /// </summary>
    public void SpawnRandomFillerHutAtTile( Tile p_tile, bool p_activeFromStart ) {
        GameObject fillerHutPrefab = this.fillerHutVariants.Random().value;

        var fillerHutInstance = Object.Instantiate( fillerHutPrefab, this.fillerParent, false );

        fillerHutInstance.name = $"FillerHut ({p_tile.x}, {p_tile.y})";
        fillerHutInstance.transform.position = p_tile.point;
        fillerHutInstance.transform.rotation = fillerHutPrefab.transform.rotation;
        fillerHutInstance.transform.Rotate( Vector3.up, 90f * Random.Range( 0, 4 ) );

        this.tileGroups[this.GetClosestObstructionParent( p_tile )].fillerHuts.Add( fillerHutInstance );
        p_tile.isObstructed = true;

        fillerHutInstance.SetActive( p_activeFromStart );
    }

    /// <summary>
    /// A linear scan over all group keys. On equal distances the first key found wins, and with no
    /// groups the result is null.
    /// </summary>
    private Tile GetClosestObstructionParent( Tile tile ) {
        Tile closestTile = null;
        float closestDistance = float.MaxValue;
        foreach (var kv in this.tileGroups) {
            var newDistance = Vector3.Distance( kv.Key.point, tile.point );
            if (newDistance < closestDistance) {
                closestDistance = newDistance;
                closestTile = kv.Key;
            }
        }
        return closestTile;
    }

    public void HideAllHuts( bool p_hide = true ) {
        foreach(var kv in this.tileGroups) {
            kv.Value.HideHuts( p_hide );
        }
    }

    public void DestroyAllHuts() {
        foreach(var kv in this.tileGroups) {
            kv.Value.DestroyHuts();
        }
    }

    private void RemoveFillerGroups() {
        this.DestroyAllHuts();
        this.tileGroups.Clear();
    }
}
