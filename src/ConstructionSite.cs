/*
 * Places a construction marker on a tile and scatters decorations around it. The Type given to
 * Initialize, or restored from a save, picks one of the inspector-configured Data blocks. That
 * block's prefab is spawned as a child, and its decoration prefabs are spread over nearby tiles.
 * Callers supply decoration tiles through AddDefaultDecorationTiles or SetDecorationTiles before
 * calling Decorate. StepDecoration then removes one decoration per call, and RemoveAllDecorations
 * tears everything down. The saved tile, type, owner, counter and district flag are enough for
 * OnDeserialized and ReDecorate to rebuild the visuals, and Update destroys the site once its
 * owning city is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Smooth.Algebraics;
using Smooth.Pools;
using Smooth.Slinq;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// AsReferenceDefault makes protobuf-net track sites by reference, so several saved fields pointing
/// at one site load back as a single instance.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]

public class ConstructionSite : MonoBehaviour
{
    /// <summary>
    /// Serializable so Unity shows each per-type bundle of main prefab, decoration prefabs and
    /// radius in the inspector.
    /// </summary>
    [Serializable]
    private struct Data
    {
        public GameObject prefab;
        public List<GameObject> decorationPrefabs;
        [Tooltip("Radius around site that will be filled with decoration")]
        public int decorationRadius;
    }

    public enum Type
    {
        Farm,
        Mine,
        Monument,
        City,
        Expertise,
        Hut,
        MigrateBoat
    }


    /// <summary>
    /// There is one block per Type except Expertise, which SetData maps onto monumentData.
    /// </summary>
    [SerializeField] private Data farmData;
    [SerializeField] private Data mineData;
    [SerializeField] private Data cityData;
    [SerializeField] private Data monumentData;
    [SerializeField] private Data hutData;
    [SerializeField] private Data migrateBoatData;

    [ProtoMember(3)] private Tile tile;
    [ProtoMember(6)] private Type type;
    /// <summary>
    /// An empty Option means no owner; Update only considers self-destruction when this holds a
    /// city.
    /// </summary>
    [ProtoMember(9)] public Option<City> Owner { get; private set; }

    /// <summary>
    /// Saved so ReDecorate can rebuild decorations after loading; StepDecoration lowers it by one
    /// per removed decoration.
    /// </summary>
    [ProtoMember(10)] private int numDecorationsLeft;

    [ProtoMember(11)] private bool isDistrictSite;

    /// <summary>
    /// These runtime fields are not saved and are rebuilt by SetData, SpawnPrefab and the
    /// decoration methods.
    /// </summary>
    private GameObject mainObject;
    private Data data;
    private List<Tile> decorationTiles;
    private List<GameObject> decorations;

    public Tile Tile => tile;
    public GameObject MainObject => mainObject;

    /// <summary>
    /// Factory used during deserialization, which spawns the site from the map's prefab into the
    /// map's folder; the context must hold a SaveDataContext.
    /// </summary>
    public static ConstructionSite Create(SerializationContext context)
    {
        SaveDataContext saveContext = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<ConstructionSite>(saveContext.map.constructionSitePrefab, saveContext.map.constructionSiteFolder);
    }

    /// <summary>
    /// SetData must run before SpawnPrefab, because SpawnPrefab instantiates data.prefab.
    /// </summary>
    public void Initialize(Tile setTile, Type setType, Option<City> owner, bool isDistrictSite = false)
    {
        tile = setTile;
        type = setType;
        transform.position = tile.point;
        Owner = owner;
        this.isDistrictSite = isDistrictSite;

        SetData(type);
        SpawnPrefab();
    }

    /// <summary>
    /// Only valid after Initialize or OnDeserialized has created mainObject, and the prefab must
    /// carry a SpecificObject.
    /// </summary>
    public void SetConstructionHutData(int hutID, City city)
    {
        mainObject.GetComponent<SpecificObject>().hutConstructionID = hutID;
        mainObject.GetComponent<SpecificObject>().city = city;
    }

    private void Update()
    {
        if (Owner.isSome)
        {
            // Non-district sites vanish when the owner is null (including a destroyed Unity
            // object) or razed, while district sites survive razing and only vanish on null.
            if(isDistrictSite == false && (Owner.value == null || Owner.value.isRazed))
                Destroy(gameObject);
            else if (isDistrictSite)
                if (Owner.value == null)
                    Destroy(gameObject);
        }
    }

    /// <summary>
    /// Restores the position, data and main prefab from the saved tile and type; decorations are
    /// not rebuilt here.
    /// </summary>
    public void OnDeserialized()
    {
        transform.position = tile.point;
        SetData(type);
        SpawnPrefab();
    }

    private void SetData(Type type)
    {
        // A type without a case leaves data as it was.
        switch (type)
        {
            case Type.Farm:
                data = farmData;
                break;

            case Type.Mine:
                data = mineData;
                break;

            case Type.City:
                data = cityData;
                break;

            case Type.Monument:
                data = monumentData;
                break;

            case Type.Expertise:
                data = monumentData; // Reused monument data.
                break;

            case Type.Hut:
                data = hutData;
                break;

            case Type.MigrateBoat:
                data = migrateBoatData;
                break;
        }
    }

    private void SpawnPrefab()
    {
        mainObject = Instantiate(data.prefab, transform, false);
    }

    /// <summary>
    /// Fills a pooled list with tiles in a circle of the type's decorationRadius, so SetData must
    /// already have run.
    /// </summary>
    public void AddDefaultDecorationTiles(Island island)
    {
        decorationTiles = Memory.New<List<Tile>>();
        IslandGetters.GetFilledCircle(island, decorationTiles, tile.x, tile.y, data.decorationRadius);
    }

    public void SetDecorationTiles(List<Tile> tiles)
    {
        decorationTiles = tiles;
    }

    public void ReDecorate()
    {
        Decorate(numDecorationsLeft);
    }

    /// <summary>
    /// decorationTiles must be set first, or Count throws on null.
    /// </summary>
    public void Decorate(int timeUnits)
    {
        // The count is raised to at least 10, so Decorate(5) from ExpertiseBuilding stores 10.
        numDecorationsLeft = Mathf.Max(timeUnits, 10);

        int maxPossibleDecorations = Mathf.Max(timeUnits, 10);
        // The count is capped by the available tiles; for example, 6 tiles with timeUnits 5 give
        // min(10, 6) = 6 decorations.
        int numDecorations = Mathf.Min(maxPossibleDecorations, decorationTiles.Count);
        decorations = new List<GameObject>(numDecorations);
        int numPrefabs = data.decorationPrefabs.Count;
        for (int i = 0; i < numDecorations; i++)
        {
            // Prefabs are used round robin: with 3 prefabs, i = 0..5 picks 0,1,2,0,1,2. An empty
            // prefab list throws DivideByZeroException as soon as one decoration is placed.
            GameObject prefab = data.decorationPrefabs[i % numPrefabs];
            Tile randomTile = decorationTiles.TakeRandom();
            GameObject decoration = Instantiate(prefab,
                                                randomTile.point, Quaternion.identity, transform);
            decorations.Add(decoration);
        }
    }

    /// <summary>
    /// Removes the oldest decoration first, and does nothing when Decorate has not run or nothing
    /// is left.
    /// </summary>
    public void StepDecoration()
    {
        if (decorations != null && decorations.Count > 0)
        {
            Destroy(decorations[0]);
            decorations.RemoveAt(0);

            numDecorationsLeft--;
        }
    }

    /// <summary>
    /// Besides the decorations, this also destroys the main prefab instance and zeroes the saved
    /// counter.
    /// </summary>
    public void RemoveAllDecorations()
    {
        if (decorations == null)
            return;

        for (int i = 0; i < decorations.Count; i--, i++)
        {
            Destroy(decorations[i]);
            decorations.RemoveAt(i);
        }

        if (mainObject != null)
            Destroy(mainObject);

        numDecorationsLeft = 0;
        
    }
}
