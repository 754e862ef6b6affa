/*
 * Spawns and stops seasonal particle effects across the world's islands. It waits for the map to
 * finish loading or deserializing, then subscribes to season events and applies the current season
 * once. On each season change, every spawner whose season matches places particle systems on a
 * spread of matching tiles. Every other spawner stops emitting and later destroys the effects in
 * its folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SeasonParticleSpawner : MonoBehaviour
{
    [SerializeField] private Spawner[] spawners;
    
    private void Start()
    {
        // Either event triggers WorldReady, which unsubscribes from both, so this component sets
        // up only on the first of them.
        Map.current.OnWorldFinishedLoading += WorldReady;
        Map.current.OnWorldDeserializesationFinished += WorldReady;
    }

    private void WorldReady()
    {
        EventManager.Subscribe<GameEvents.SeasonEvent>(e => OnSeasonChange(e.seasonStarted)).AddTo(this);
        // Applies the season already running, since no season event may arrive until the next
        // change.
        OnSeasonChange(SeasonManager.instance.CurrentSeasonType);

        Map.current.OnWorldFinishedLoading -= WorldReady;
        Map.current.OnWorldDeserializesationFinished -= WorldReady;
    }

    private void OnSeasonChange(SeasonType newSeason)
    {
        for (int i = 0; i < spawners.Length; i++)
        {
            if(spawners[i].spawnSeason == newSeason)
            {
                SpawnEffects(spawners[i]);
            }
            else
            {
                StopEffects(spawners[i]);
            }
        }
    }

    private void SpawnEffects(Spawner spawner)
    {
        List<Island> islands = World.GetInstance().islands;

        // The list is borrowed from a pool, cleared after each island and returned at the end, so
        // it must not be kept.
        List<Tile> tiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
        foreach (var island in islands)
        {
            IslandGetters.GetMapTiles(island, tiles, spawner.spawnOnTileType);

            int count = 0;
            foreach (var tile in tiles)
            {
                // spawnScarcity is the number of tiles skipped between spawns: with 2, tiles 0, 3,
                // 6 and so on get an effect, and with 0 every tile does. The counter restarts per
                // island, so the first tile of each island always gets one.
                if(count == 0)
                {
                    Instantiate(spawner.particleSystem, tile.centerTile.point, spawner.particleSystem.transform.rotation, spawner.spawnFolder);
                    count = spawner.spawnScarcity;
                }
                else
                {
                    count--;
                }
            }
            tiles.Clear();
        }
        Smooth.Pools.ListPool<Tile>.Instance.Release(tiles);
    }

    private void StopEffects(Spawner spawner)
    {
        // Index iteration works because Destroy removes children only after this frame.
        for (int i = 0; i < spawner.spawnFolder.childCount; i++)
        {
            var child = spawner.spawnFolder.GetChild(i).gameObject;
            // Each child of the folder needs a ParticleSystem on its root object, or Stop throws
            // on null.
            var ps = child.GetComponent<ParticleSystem>();

            // StopEmitting lets particles already alive finish before the delayed Destroy removes
            // the object.
            ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            Destroy(child, spawner.SecToDestroyAfterEmissionStops);
        }
    }

    [System.Serializable]
    public class Spawner
    {
        public string name;
        public ParticleSystem particleSystem;
        public SeasonType spawnSeason;
        /// <summary>
        /// Tiles skipped after each spawn on an island; see SpawnEffects.
        /// </summary>
        public int spawnScarcity;
        public Tile.Type spawnOnTileType;
        /// <summary>
        /// Seconds between stopping emission and destroying the effect, giving the remaining
        /// particles time to die out.
        /// </summary>
        public float SecToDestroyAfterEmissionStops;
        public Transform spawnFolder;
    }
}
