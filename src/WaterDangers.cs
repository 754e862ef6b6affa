/*
 * Spawns waves and storms around randomly chosen islands each time unit, ages and expires them
 * each time tick, and answers whether a bounds box is close to any of them. Active objects live in
 * the waves and storms lists, and pooled Wave and Storm wrappers recycle their instantiated
 * prefabs. Borrowing turns an object on and releasing resets its lifetime and turns it off.
 */
using System.Collections.Generic;
using UnityEngine;
using Smooth.Collections;
using Smooth.Delegates;
using Smooth.Pools;

public class WaterDangers : GameTimeSystem, ITimeUpdate, ITimeUnitUpdate {
    // waves

    [SerializeField, Header("Waves")]
    private float waveSpeed = 100;

    [SerializeField]
    private float waveRadius = 10;

    [SerializeField]
    private float waveTimeAlive = 1;

    [SerializeField, Tooltip("Number of waves per time unit")]
    private int waveFrequency = 1;

    [SerializeField]
    private World world;

    [SerializeField]
    private GameObject wavePrefab;

    [SerializeField, Tooltip("Uses self if none")]
    private Transform waveParent;

    // storms

    [SerializeField, Header("Storms")]
    private MinMaxFloat stormTimeAlive = new MinMaxFloat(1, 10);

    [SerializeField]
    private float stormRadius = 10;

    [SerializeField, Range(0, 1)]
    private float stormChance = 1;

    [SerializeField]
    private GameObject stormPrefab;

    [SerializeField, Tooltip("Uses self if none")]
    private Transform stormParent;

    //

    [System.Serializable]
    private class Wave {
        public Vector2 direction;

        public Transform transform;

        public float timeAlive;
    }

    [System.Serializable]
    private class Storm {
        public Transform transform;

        public float timeAlive;
    }

    private Pool<Wave> wavePool;

    private Pool<Storm> stormPool;

    private const int WaveReserveCount = 10;
    private const int StormReserveCount = 10;

    /// <summary>
    /// Holds only active waves; TimeUpdate and CollisionCheck iterate it.
    /// </summary>
    private List<Wave> waves = new List<Wave>(WaveReserveCount);

    private List<Storm> storms = new List<Storm>(StormReserveCount);

    private void Awake () {
        // set parents to self
        if (!waveParent) { waveParent = transform; }
        if (!stormParent) { stormParent = transform; }

        // instantiate pools
        wavePool = new Pool<Wave>(
            () => {
                Wave wave = new Wave {
                    direction = Vector2.one,

                    transform = Instantiate(wavePrefab, waveParent).transform,

                    timeAlive = waveTimeAlive,
                };

                return wave;
            },
            (wave) => {
                wave.direction = Vector2.one;

                wave.timeAlive = waveTimeAlive;

                wave.transform.gameObject.SetActive(false);
            }
        );
        // Storm lifetime is reset to 0 here, because CreateStorm draws a random one on each
        // borrow.
        stormPool = new Pool<Storm>(
            () => {
                Storm storm = new Storm {
                    transform = Instantiate(stormPrefab, stormParent).transform,

                    timeAlive = 0,
                };

                return storm;
            },
            (storm) => {
                storm.timeAlive = 0;

                storm.transform.gameObject.SetActive(false);
            }
        );
    }

    private void CreateWave (Vector3 position, Quaternion rotation) {
        Wave wave = wavePool.Borrow();

        Transform waveTransform = wave.transform;

        waveTransform.gameObject.SetActive(true);

        // Rotation matters because Translate in TimeUpdate moves in the wave's local space.
        waveTransform.SetPositionAndRotation(position, rotation);

        waves.Add(wave);
    }

    private void DestroyWave (Wave wave) {
        waves.Remove(wave);

        wavePool.Release(wave);
    }

    private void DestroyWaveAt (int waveIndex) {
        Wave wave = waves[waveIndex];

        waves.RemoveAt(waveIndex);

        wavePool.Release(wave);
    }

    private void CreateStorm (Vector3 position) {
        Storm storm = stormPool.Borrow();

        // Each storm gets its own random lifetime between the configured bounds.
        storm.timeAlive = stormTimeAlive.RandomValue();

        Transform stormTransform = storm.transform;

        stormTransform.gameObject.SetActive(true);

        stormTransform.SetPositionAndRotation(position, Quaternion.identity);

        storms.Add(storm);
    }

    private void DestroyStorm (Storm storm) {
        storms.Remove(storm);

        stormPool.Release(storm);
    }

    private void DestroyStormAt (int stormIndex) {
        Storm storm = storms[stormIndex];

        storms.RemoveAt(stormIndex);

        stormPool.Release(storm);
    }

    public bool CollisionCheck (Bounds bounds) {
        // wave check
        foreach (Wave wave in waves) {
            // get positions
            Vector3 boundPos = wave.transform.position;
            // The point on the box nearest the hazard's centre is compared with the radius, so a
            // box counts even when only its edge is in reach.
            Vector3 checkPos = bounds.ClosestPoint(boundPos);

            // check nearness
            bool collided = (checkPos - boundPos).sqrMagnitude < waveRadius * waveRadius;
            if (collided) { return true; }
        }

        // storm check
        foreach (Storm storm in storms) {
            // get positions
            Vector3 boundPos = storm.transform.position;
            Vector3 checkPos = bounds.ClosestPoint(boundPos);

            // check nearness
            bool collided = (checkPos - boundPos).sqrMagnitude < stormRadius * stormRadius;
            if (collided) { return true; }
        }

        // no collisions
        return false;
    }

    public void TimeUpdate () {
        for (int i = 0; i < waves.Count; i++) {
            Wave wave = waves[i];

            // update movement
            wave.transform.Translate(wave.direction.ToFlatV3() * waveSpeed * GameTime.deltaTime);

            // update alive
            wave.timeAlive -= GameTime.deltaTime;
            if (wave.timeAlive <= 0) {
                DestroyWaveAt(i);
                // Steps back so the element shifted into slot i after removal is not skipped.
                i--;
            }
        }
        
        for (int i = 0; i < storms.Count; i++) {
            // Storms do not move; they only age and expire.
            Storm storm = storms[i];

            // update alive
            storm.timeAlive -= GameTime.deltaTime;
            if (storm.timeAlive <= 0) {
                DestroyStormAt(i);
                i--;
            }
        }
    }

    public void TimeUnitUpdate () {
        // generate waves
        for (int i = 0; i < waveFrequency; i++) {
            Island randomIsland = world.islands.Random().value;
            Quaternion randomRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.up);
            Vector3 randomCircular = randomRotation * Vector3.forward;
            // Places the hazard on a ring between size and size + 1 from the island's centre, and
            // the wave faces outward along the same random angle.
            float randomDistance = Random.Range(randomIsland.size, randomIsland.size + 1f);
            Vector3 position = randomIsland.transform.position + randomCircular * randomDistance;

            CreateWave(position, randomRotation);
        }

        // generate storms
        if (Random.value <= stormChance) {
            // same thing as above
            Island randomIsland = world.islands.Random().value;
            Quaternion randomRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.up);
            Vector3 randomCircular = randomRotation * Vector3.forward;
            float randomDistance = Random.Range(randomIsland.size, randomIsland.size + 1f);
            Vector3 position = randomIsland.transform.position + randomCircular * randomDistance;

            CreateStorm(position);
        }
    }
}
