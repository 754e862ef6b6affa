/*
 * Runs the mountain snow clouds through a repeating cycle of waiting (hidden), growing before the
 * rain season, raining with snow particles on, and shrinking afterwards. Each state method sets
 * the isGrowing/isWaiting flags and the cloudScale behaviour, then swaps ageUpdate for the check
 * that picks the next state. AgeUpdate runs that check, and TimeUpdate reads cloudScale every tick
 * to scale the clouds, move them out from a common origin and tint their shared material. The
 * Start coroutine waits for island tiles, finds the highest mountain tile, then enters Rain or
 * Wait. A separate coroutine fades in bonus clouds, lets them snow for a persisted time, then
 * fades them out.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using Behaviors.Scaled;

[ProtoContract]
public class MountainClouds : GameTimeSystem, IAgeUpdate, ITimeUpdate {

    public Island island;

    private List<SnowCloud> clouds;

    private List<SnowCloud> bonusClouds;

    /// <summary>
    /// Progress from 0 to 1 for the current state; TimeUpdate eases it through sin(x·π/2) before
    /// using it.
    /// </summary>
    private Behaviors.Scaled.Behavior<float> cloudScale = new Behaviors.Scaled.Behavior<float>(() => 0);

    /// <summary>
    /// Transition check for the current state, replaced by each of Grow, Rain, Shrink and Wait.
    /// </summary>
    private System.Action ageUpdate = () => { };

    /// <summary>
    /// Shared lerp factor read by every cloud's position lambda from TransformClouds, moving clouds
    /// from the common origin (0) to their own spot (1).
    /// </summary>
    private float cloudsPositionT;

    private bool isGrowing;

    /// <summary>
    /// While true, TimeUpdate skips all scaling, positioning and tinting.
    /// </summary>
    private bool isWaiting;

    private float highestTile;

    /// <summary>
    /// Clouds spawn only on tiles at or above this fraction of the highest mountain height, e.g. a
    /// highest tile at y = 10 gives a cut-off of y = 6.
    /// </summary>
    private float lowestSnowMultiplier = 0.6f;

    public List<SnowCloud> Clouds {
        get {
            // Lazily creates and stores the list so callers never get null.
            var list = clouds ?? new List<SnowCloud>();
            clouds = list;
            return list;
        }
        private set {
            clouds = value;
        }
    }

    public List<SnowCloud> BonusClouds {
        get {
            var list = bonusClouds ?? new List<SnowCloud>();
            bonusClouds = list;
            return list;
        }
        private set {
            bonusClouds = value;
        }
    }

    public bool SuperClouds { get; private set; }

    /// <summary>
    /// Set manually from owner.
    /// </summary>
    /// <value>The super cloud rain amount.</value>
    public float superCloudRainAmount {
        get;
        set;
    }

    /// <summary>
    /// Highest mountain tile from generated mesh.
    /// </summary>
    [ProtoMember (2)]
    public Tile highestMountainTile { get; private set; }

    [ProtoMember (1)]
    private float superCloudsTimeLeft;

    private IEnumerator Start () {
        // Wait until Island.Start()
        while (island.tiles == null || island.tiles.Count == 0) {
            yield return null;
        }

        GetHighestMountainTile();

        // check if rain if not the default wait
        if (SeasonManager.instance.CurrentSeasonType == SeasonType.Rain) {
            Rain();
        } else {
            Wait();
        }

        // Runs the new state's transition check once, without waiting for the next age update.
        ageUpdate();
    }

    public void OnDeserialized () {
        if (superCloudsTimeLeft > 0) {
            SpawnMightyBonusClouds();
        }
    }

    private void GetHighestMountainTile () {
        var mountainTiles = island.tiles.Where(t => t.type == Tile.Type.Mountain || t.type == Tile.Type.MountainEdge).ToArray();

        // Starting at 0 means tiles at y ≤ 0 are never chosen; with no such tiles,
        // highestMountainTile stays unset and the snow band collapses to 0.
        highestTile = 0f;
        for (int i = 0; i < mountainTiles.Length; i++) {
            if (mountainTiles[i].point.y > highestTile) {
                highestTile = mountainTiles[i].point.y;
                highestMountainTile = mountainTiles[i];
            }
        }
        // The snow colour band runs from the highest tile down to lowestSnowMultiplier of it,
        // matching the cloud spawn cut-off.
        island.colors.mountainSnowMax = highestTile;
        island.colors.mountainSnowMin = highestTile * lowestSnowMultiplier;
    }

    private void GenerateClouds () {
        // Clouds are built only once; later calls reuse them but still go through TransformClouds,
        // which picks fresh random offsets.
        if (Clouds.Count == 0) {
            SeasonValues values = SeasonManager.values;

            Vector3 baseInterval = new Vector3(6, 3);
            // Tile sampling spacing shrinks as density rises, e.g. density 2 gives (3, 1.5).
            Vector3 interval = baseInterval / values.snowCloudDensity;

            var tilesSection = IslandGetters.TileInterval(island, interval)
                .Where(t => (t.type == Tile.Type.Mountain || t.type == Tile.Type.MountainEdge) && t.point.y >= highestTile * lowestSnowMultiplier);

            Clouds = tilesSection.Select(t =>
                values.snowCloudPrefabs.RandomElement().Select(pref => {
                    var inst = Instantiate(pref);
                    inst.BasePosition = t.point;
                    inst.BaseScale = pref.transform.localScale;
                    return inst;
                })
            ).FilterMaybe().ToList();
        }

        TransformClouds();
    }

    /// <summary>
    /// Needs to be called after each generation.
    /// </summary>
    private void TransformClouds () {

        // An empty list is skipped, which also keeps Min, Max and the average from running on no
        // elements.
        if (Clouds.Count > 0) {
            SeasonValues values = SeasonManager.values;

            Vector3 baseInterval = new Vector3(6, 3);
            Vector3 interval = baseInterval / values.snowCloudDensity;

            var minHeight = Clouds.Min(c =>  c.BasePosition.y);
            var maxHeight = Clouds.Max(c => c.BasePosition.y);

            // Half the sampling spacing bounds the random jitter, e.g. interval (6, 3) has
            // magnitude ≈ 6.71, so r ≈ 3.35 and forward jitter reaches about ±2.52.
            var intervalRange = interval.magnitude / 2;

            // The common origin is the average base position lifted by snowCloudSpawnHeight;
            // growing clouds spread out from here.
            var origin = Clouds.Select(c => c.BasePosition).Aggregate((acc, p) => acc + p) / Clouds.Count + Vector3.up * values.snowCloudSpawnHeight;

            // Mathf.Lerp clamps t, so a distribution of 1 gives small = big = 1 (uniform), and 0
            // gives 0 for the lowest clouds up to 2 for the highest.
            var smallScale = Mathf.Lerp(0, 2, values.snowCloudScaleDistribution / 2);
            var bigScale = Mathf.Lerp(2, 0, values.snowCloudScaleDistribution / 2);

            // Reset so the new position lambdas start at the origin.
            cloudsPositionT = 0f;
            foreach (SnowCloud cloud in Clouds) {
                var offset = intervalRange * (Random.Range(-0.75f, 0.75f) * Vector3.forward + Random.Range(-0.5f, 0.5f) * Vector3.right);
                var pos = cloud.BasePosition + offset + Vector3.up * values.snowCloudHeight;

                // Normalises base height to 0 for the lowest and 1 for the highest cloud; when all
                // are equal every cloud gets 1.
                var heightFactor = (minHeight == maxHeight ? 1 : (cloud.BasePosition.y - minHeight) / (maxHeight - minHeight));

                var scalar = Mathf.Lerp(smallScale, bigScale, heightFactor);

                cloud.SetPosition(() => Vector3.Lerp(origin, pos, cloudsPositionT));

                cloud.ScaleScalar = scalar;

                cloud.transform.parent = island.transform;
                // Clouds start invisible until TimeUpdate calls SetScale.
                cloud.transform.localScale *= 0;
                cloud.transform.position = pos;
                cloud.transform.rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
            }
        }
    }

    void IAgeUpdate.AgeUpdate () {
        ageUpdate();
    }

    void ITimeUpdate.TimeUpdate () {
        if (!isWaiting) {
            var sinScale = Mathf.Sin(cloudScale() * Mathf.PI / 2);
            // Only while growing do clouds move outward, e.g. spread 0.3 and cloudScale 0.5 give
            // sin(π/4) ≈ 0.707 and T ≈ 0.3 + 0.7·0.707 ≈ 0.795; in every other state they sit at
            // their spread spot.
            cloudsPositionT = !isGrowing ? 1 : Mathf.Lerp(SeasonManager.values.snowCloudSpawnSpread, 1, sinScale);
            foreach (SnowCloud cloud in Clouds) {
                cloud.SetScale(sinScale);
            }
            // The material is shared, so one colour change tints every cloud at once.
            SeasonManager.values.snowCloudSharedMaterial.color = Color.Lerp(SeasonManager.values.snowCloudSmallColor, SeasonManager.values.snowCloudBigColor, sinScale);
        }
    }

    private void Grow () {
        // Generate the clouds if not done already
        GenerateClouds();

        // ensure gradual age change if changed from Art Settings
        var time = Mathf.Abs(SeasonManager.instance.SecondsUntilUpcomingSeasonStarts());

        Clouds.ForEach(c => c.snow.Stop());

        isGrowing = true;
        isWaiting = false;

        // If less than the full spawn time is left, the lerp starts partway, e.g. spawn time 10
        // and 4 seconds left give a start of 1 − 4/10 = 0.6 over 4 seconds; otherwise a 0→1 timer
        // runs over the remaining time.
        cloudScale = time < SeasonManager.values.snowCloudSpawnTime ?
            Behavior.Lerp(1 - time / SeasonManager.values.snowCloudSpawnTime, 1, time) :
            Behavior.Timer01(time);

        ageUpdate = () => {
			if (SeasonManager.instance.CurrentSeasonType == SeasonType.Rain) {
                Rain();
            }
        };
    }

    private void Rain () {
        // Generate the clouds if not done already
        if (Clouds.Count == 0) {
            GenerateClouds();
        }

        Clouds.ForEach(c => c.snow.Play());

        isGrowing = false;
        isWaiting = false;

        // Scale holds at full size, and with isGrowing false the clouds stay at their spread
        // positions.
        cloudScale = () => 1;

        ageUpdate = () => {
            if (SeasonManager.instance.CurrentSeasonType != SeasonType.Rain) {
                Shrink();
            }
        };
    }

    private void Shrink () {
        Clouds.ForEach(c => c.snow.Stop());

        isGrowing = false;
        isWaiting = false;

        // Counts down from 1 to 0 over snowCloudDespawnTime.
        cloudScale = Behavior.Timer01(SeasonManager.values.snowCloudDespawnTime).Select(t => 1 - t);

        ageUpdate = () => {
            // Moves on to Wait only when the scale reaches exactly 0.
            if (cloudScale() == 0){
                Wait();
            }
        };
    }

    private void Wait () {
        Clouds.ForEach(c => c.snow.Stop());

        isGrowing = false;
        isWaiting = true;

        // Hidden clouds stay frozen here because isWaiting makes TimeUpdate skip them.
        cloudScale = () => 0;

        ageUpdate = () => {
            // Grows the clouds once rain is the upcoming season and no more than the spawn time
            // remains; if rain is already the current season, it jumps straight to Rain.
            if (SeasonManager.instance.GetUpcomingSeasonType() == SeasonType.Rain &&
                Mathf.Abs(SeasonManager.instance.SecondsUntilUpcomingSeasonStarts()) <= SeasonManager.values.snowCloudSpawnTime) {
                Grow();
            } else if (SeasonManager.instance.CurrentSeasonType == SeasonType.Rain) {
                GenerateClouds();
                Rain();
            }
        };
    }

    public void SpawnMightyBonusClouds () {
        StartCoroutine(HandleBonusClouds());
    }

    private IEnumerator HandleBonusClouds () {
        var values = SeasonManager.values;

        Vector3 baseInterval = new Vector3(6, 3);
        Vector3 interval = baseInterval / values.snowCloudDensity;

        // Bonus clouds are built once, like the main clouds, but from the super prefabs.
        if (BonusClouds.Count == 0) {
            var tilesSection = IslandGetters.TileInterval(island, interval)
                .Where(t => (t.type == Tile.Type.Mountain || t.type == Tile.Type.MountainEdge) && t.point.y >= highestTile * lowestSnowMultiplier);

            BonusClouds = tilesSection.Select(t =>
                values.superSnowCloudPrefabs.RandomElement().Select(pref => {
                    var inst = Instantiate(pref);
                    inst.BasePosition = t.point;
                    inst.BaseScale = pref.transform.localScale;
                    return inst;
                })
            ).FilterMaybe().ToList();
        }

        // Bonus clouds are jittered only sideways, by up to ±0.6 of the interval length, and sit
        // 1.5 times higher than normal clouds.
        var margin = interval.magnitude * 1.2f;

        cloudsPositionT = 0f;
        foreach (SnowCloud cloud in BonusClouds) {
            var offset = margin * Random.Range(-0.5f, 0.5f) * Vector3.right;
            var pos = cloud.BasePosition + offset + Vector3.up * (values.snowCloudHeight * 1.5f);

            cloud.transform.parent = island.transform;
            cloud.transform.localScale *= 0;
            cloud.transform.position = pos;
            cloud.transform.rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
        }

        var fraction = 0f;

        while (fraction < 1) {
            // Adds a third of each frame's time, so fading in takes about three seconds;
            // Mathf.Lerp clamps the last step to full scale.
            fraction += Time.deltaTime * (1f / 3f);
            var newScale = Vector3.one * values.superSnowCloudScale * Mathf.Lerp(0, 1, fraction);
            foreach (var cloud in BonusClouds) {
                cloud.transform.localScale = newScale;
            }

            yield return null;
        }

        // Set only after the fade-in has finished, and cleared again after the fade-out.
        SuperClouds = true;

        foreach (var cloud in BonusClouds) {
            cloud.snow.Play();
        }

        if (superCloudsTimeLeft <= 0) {
            superCloudsTimeLeft = Values.water.durationInScaledTime;
        }

        // This counts down in unscaled frame time, not GameTime.
        while (superCloudsTimeLeft > 0) {
            superCloudsTimeLeft -= Time.deltaTime;
            yield return null;
        }

        foreach (var cloud in BonusClouds) {
            cloud.snow.Stop();
        }

        fraction = 0f;

        while (fraction < 1) {
            fraction += Time.deltaTime * (1f / 3f);
            var newScale = Vector3.one * values.superSnowCloudScale * Mathf.Lerp(1, 0, fraction);
            foreach (var cloud in BonusClouds) {
                cloud.transform.localScale = newScale;
            }

            yield return null;
        }

        SuperClouds = false;
    }

}
