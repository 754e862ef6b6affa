/*
 * Tracks a farm on one tile, as a plain object rather than a MonoBehaviour. It holds crops grown
 * from tile energy and a matching pool of work time that workers reserve and return. Fertilize is
 * the per-tick step: it adds at most one crop while energy and room remain, drains energy from
 * drainTiles, and periodically decays a crop. Work removes a harvested crop, and changes set
 * decorationNeedsUpdate so UpdateDecoration rebuilds the farmhouse and crop models over extraTiles
 * only when needed. The full constructor marks the tile as an obstructed farm and spawns a
 * selectable dummy; OnDeserialized respawns that dummy because GameObject fields are not saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Collections;
using Smooth.Pools;
using Smooth.Algebraics;
using Smooth.Slinq;
using Smooth.Compare;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class Farm : ITarget, IWorkable, IWordApplicable, IClaimable
{
    [ProtoMember(1)] private Tile tile;
    [ProtoMember(8)] private int _availableWorkTime;

    /// <summary>
    /// The setter clamps at zero, so decrementing when nothing is available leaves 0.
    /// </summary>
    [ProtoMember(2)] public int availableWorkTime { get { return _availableWorkTime; } private set { _availableWorkTime = Mathf.Max(value, 0); } }

    [ProtoMember(13)] public int crops;
    [ProtoMember(3)] private int maxCrops;

    public int GetMaxCrops => maxCrops;

    [ProtoMember(4)] public bool isClaimed { get; set; }
    [ProtoMember(7)] public bool isRaized;

    [ProtoMember(6)] private int cropDecayTimer;
    [ProtoMember(9)] private int cropDecayTimeUnits;

    [ProtoMember(10)] public int raizeTimer;
    [ProtoMember(12)] public int abandonTimer;

    public GameObject farmObject;
    public GameObject pillagedFarmObject;
    public GameObject fireParticles;
    public GameObject selectDummy;

    [ProtoMember(5, AsReference = true)] private List<Tile> drainTiles = Memory.New<List<Tile>>();

    // Only used for showing tiles of the farm.
    [ProtoMember(11, AsReference = true)] public List<Tile> extraTiles = new List<Tile>();
    public List<GameObject> cropObjects = new List<GameObject>();

    public bool decorationNeedsUpdate = true;
    

    public Tile centerTile => tile;

    /// <summary>
    /// A parameterless constructor for protobuf-net; the select dummy comes from OnDeserialized
    /// instead.
    /// </summary>
    public Farm() { }

    public Farm(Tile setTile, List<Tile> setDrainTiles, int setMaxCrops, int cropDecayFrequency)
    {
        tile = setTile;
        tile.SetType(Tile.Type.Farm);
        tile.isObstructed = true;
        crops = 0;
        drainTiles = setDrainTiles;
        maxCrops = setMaxCrops;
        cropDecayTimeUnits = cropDecayFrequency;
        selectDummy = UnityEngine.Object.Instantiate(Map.current.farmSelectablePrefab, tile.point, Quaternion.identity, Map.current.farmFolder);
        selectDummy.GetComponent<SpecificObject>().farm = this;
    }

    ~Farm()
    {
        if (tile != null)
            tile.isObstructed = false;

        if (selectDummy != null)
            UnityEngine.Object.Destroy(selectDummy);
    }

    public void OnDeserialized()
    {
        selectDummy = UnityEngine.Object.Instantiate(Map.current.farmSelectablePrefab, tile.point, Quaternion.identity, Map.current.farmFolder);
        selectDummy.GetComponent<SpecificObject>().farm = this;
    }

    /// <summary>
    /// Reserves up to maxTime: with 4 available and maxTime 6, it returns 4 and leaves 0.
    /// </summary>
    public int ReserveWorkTime(int maxTime)
    {
        int time = Mathf.Min(maxTime, availableWorkTime);
        availableWorkTime -= time;
        return time;
    }

    /// <summary>
    /// The pool is capped at crops: with 5 crops and 3 available, returning 4 sets it to 5, not 7.
    /// </summary>
    public void ReturnWorkTime(int workTime)
    {
        if (workTime + availableWorkTime > crops)
            availableWorkTime = crops;
        else
            availableWorkTime += workTime;
    }

    public void Work()
    {
        crops--;
        decorationNeedsUpdate = true;
    }

    /// <summary>
    /// Returns whether any crops remain. A razed farm returns false at once, so its decay timer
    /// also pauses.
    /// </summary>
    public bool Fertilize()
    {
        if (isRaized)
            return false;
        
        cropDecayTimer++;

        float energy = centerTile.Energy;
        // Growing needs positive energy on the center tile and room below maxCrops. Each new crop
        // also adds one unit of work time so it can be harvested.
        if (energy > 0 && crops < maxCrops)
        {
            DrainEnergy();
            crops++;
            availableWorkTime++;
            decorationNeedsUpdate = true;
        }

        // The timer resets only after exceeding cropDecayTimeUnits, so with 5 one crop decays
        // every 6 calls.
        if (cropDecayTimer > cropDecayTimeUnits)
        {
            cropDecayTimer = 0;
            if (crops > 0)
            {
                crops--;
                availableWorkTime--;
                decorationNeedsUpdate = true;
            }
        }

        return crops > 0;
    }

    private void DrainEnergy()
    {
        // With no drain tiles, growth takes no energy from the water.
        int numDrainTiles = drainTiles.Count;
        if (numDrainTiles > 0)
            centerTile.island.water.DrainEnergy(drainTiles, Values.map.farmEnergyDrain, centerTile, NewWater.EnergyModifierID.Follower, true);
    }

    public bool EnoughEnergyToExist()
    {
        float totalEnergy = 0;
        foreach (Tile tile in drainTiles)
        {
            totalEnergy += tile.Energy;
        }
        // The average energy must exceed the threshold. An empty list gives 0/0 = NaN, which
        // compares false, so the result is false.
        return totalEnergy / drainTiles.Count > Values.map.farmMinEnergyBeforeDestroyed;
    }

    /// <summary>
    /// The same test for any tile list, usable before a Farm exists.
    /// </summary>
    public static bool EnoughEnergyToExist(List<Tile> tiles)
    {
        float totalEnergy = 0;
        foreach (Tile tile in tiles)
        {
            totalEnergy += tile.Energy;
        }
        return totalEnergy / tiles.Count > Values.map.farmMinEnergyBeforeDestroyed;
    }

    /// <summary>
    /// Only the Savannah, Desert and Jungle words can apply, each matching the center tile's type;
    /// every other word returns false.
    /// </summary>
    public bool IsApplicable(Word word)
    {
        switch (word)
        {
            case Word.Savannah:
                return centerTile.type == Tile.Type.Savannah;

            case Word.Desert:
                return centerTile.type == Tile.Type.Desert;

            case Word.Jungle:
                return TileHelpers.IsJungle(centerTile.type);
        }

        return false;
    }

    public void ClearDecoration()
    {
        UnityEngine.Object.Destroy(farmObject);
        UnityEngine.Object.Destroy(pillagedFarmObject);
        UnityEngine.Object.Destroy(fireParticles);

        foreach (GameObject cropObject in cropObjects)
        {
            UnityEngine.Object.Destroy(cropObject);
        }
    }

    /// <summary>
    /// The decay is calculated from the old amount of crops
    /// </summary>
    public void LowerCropsByPercentFraction(float percent)
    {
        // The removed amount is truncated: 7 crops at 0.5 lose 3, leaving 4, and work time is then
        // capped to the remaining crops.
        crops -= (int)(crops * percent);
        availableWorkTime = Mathf.Min(availableWorkTime, crops);
    }

    public void UpdateDecoration()
    {
        if (!decorationNeedsUpdate) return;

        ClearDecoration();

        Map map = Map.current;
        // Abandoned farms get only the abandoned house, with no hidden pillage or fire objects.
        if (abandonTimer > 0) // farm is abandoned
        {
            farmObject = UnityEngine.Object.Instantiate(map.abandonedFarmHousePrefab, tile.point, Quaternion.identity, map.farmFolder);
        }
        else // farm is not abandoned
        {
            farmObject = UnityEngine.Object.Instantiate(map.farmHousePrefab, tile.point, Quaternion.identity, map.farmFolder);
            pillagedFarmObject = UnityEngine.Object.Instantiate(map.abandonedFarmHousePrefab, tile.point, Quaternion.identity, map.farmFolder);
            fireParticles = UnityEngine.Object.Instantiate(map.fireParticle, tile.point, Quaternion.identity, map.farmFolder); // instantiate particles to be used when farm is pillaged
            pillagedFarmObject.SetActive(false);
            fireParticles.SetActive(false);
        }

        // A local copy is spent across tiles, so the total number of models follows crops, with at
        // most maxCropPerTile on each tile.
        int crops = this.crops;
        foreach (Tile tile in extraTiles)
        {
            Vector3 a = tile.a, b = tile.b, c = tile.c;
            float x = 0.2f, y = 0.2f;

            // For example, with 6 per tile and thresholds of 4 and 2, a tile gets one big model (2
            // left) and then one medium model.
            int cropForTile = Mathf.Min(crops, map.maxCropPerTile);
            while (cropForTile > 0)
            {
                GameObject cropPrefab = null;
                if (cropForTile >= map.bigCropThreshold)
                {
                    crops -= map.bigCropThreshold;
                    cropForTile -= map.bigCropThreshold;
                    cropPrefab = map.bigCropPrefab;
                }
                else if (cropForTile >= map.mediumCropThreshold)
                {
                    crops -= map.mediumCropThreshold;
                    cropForTile -= map.mediumCropThreshold;
                    cropPrefab = map.mediumCropPrefab;
                }
                else
                {
                    crops--;
                    cropForTile--;
                    cropPrefab = map.smallCropPrefab;
                }

                // Positions step by 0.2 through the coordinates passed to PointInTriangle,
                // wrapping to a new row when x + y exceeds 1; the first crop lands at (0.4, 0.2).
                x += 0.2f;
                if (x + y > 1)
                {
                    y += 0.2f;
                    x = 0.2f;
                }

                cropObjects.Add(UnityEngine.Object.Instantiate(cropPrefab, MathfExt.PointInTriangle(a, b, c, x, y), Quaternion.AngleAxis(0, Vector3.up), map.farmFolder));
            }
        }

        decorationNeedsUpdate = false;
    }

    /// <summary>
    /// The effect is not added to cropObjects, so ClearDecoration does not remove it.
    /// </summary>
    public void EnablePoorHarvestEffect(GameObject effect)
    {
        UnityEngine.Object.Instantiate(effect, tile.point, Quaternion.identity, Map.current.farmFolder);
    }
}
