/*
 * Shows a boat being built on a tile over a fixed number of time units. SetUp picks the boat
 * model, spawns a construction site and hides every part. Each Progress call then advances one
 * unit and reveals parts in proportion to the progress made. The progress fields are saved with
 * protobuf-net, and after loading OnDeserialized reapplies the model, the position and the visible
 * parts.
 */
using ProtoBuf;
using System;
using UnityEngine;

[ProtoContract]
public class QuickConstruction : MonoBehaviour
{
    
    [SerializeField]
    private ConstructionType migrateBoat;


    [SerializeField]
    private ConstructionType fishingBoat;

    #region Serialized State
    [ProtoMember(1)]
    private Type type;

    [ProtoMember(2)]
    private ConstructionSite site;

    [ProtoMember(3)]
    private int current;

    [ProtoMember(4)]
    private int max;

    [ProtoMember(5)]
    private Tile centerTile;
    #endregion

    /// <summary>
    /// This field is not saved; SetType rebuilds it from the saved type.
    /// </summary>
    private ConstructionType currentType;

    /// <summary>
    /// Deserialization factory: it spawns the map's quickConstruction prefab, so the loaded fields
    /// land in a live component that keeps its inspector references.
    /// </summary>
    public static QuickConstruction Create(SerializationContext context)
    {
        var mapContext = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn(mapContext.map.quickConstruction);
    }

    public QuickConstruction()
    {
    }

    public void SetUp(Type type, Tile centerTile, int timeUnits)
    {
        this.centerTile = centerTile;
        SetType(type);
        current = 0;
        max = timeUnits;
        // Any site left from an earlier setup is destroyed first, so reusing the component keeps a
        // single site.
        if (site != null) Destroy(site.gameObject);
        transform.position = centerTile.point;

        site = PrefabHelper.Spawn(Map.current.constructionSitePrefab, transform);
        site.Initialize(centerTile, ConstructionSite.Type.MigrateBoat, Smooth.Algebraics.Option<City>.None, false);
        EnablePartsByPercentage(0f);
    }

    private void SetType(Type type)
    {
        this.type = type;
        switch (type)
        {
            case Type.MigrateBoat:
                currentType = migrateBoat;
                break;

            case Type.FishingBoat:
                currentType = fishingBoat;
                break;

            // Unassigned or any other type keeps the previous currentType, and the checks below
            // hide both boat models.
            default:
                Debug.LogWarningFormat("QuickConstruction: Type {0} not implemented.", type);
                break;
        }

        migrateBoat.parent.SetActive(type == Type.MigrateBoat);
        fishingBoat.parent.SetActive(type == Type.FishingBoat);
    }

    /// <summary>
    /// Progress the boat construction by one time unit.
    /// </summary>
    public void Progress()
    {
        site.StepDecoration();
        ++current;
        EnablePartsByPercentage((float)current / max);
    }

    private void EnablePartsByPercentage(float percentage)
    {
        for (int i = 0, iEnd = currentType.parts.Length; i != iEnd; ++i)
        {
            // Part i shows once progress passes i divided by the part count. With 4 parts at 0.5
            // progress, parts 0 and 1 show (0 and 0.25); at 1.0 all four show.
            var iPercentage = (float)i / iEnd;
            var go = currentType.parts[i];
            go.SetActive(iPercentage < percentage);
        }
    }

    [ProtoAfterDeserialization]
    public void OnDeserialized()
    {
        SetType(type);
        transform.position = centerTile.point;
        EnablePartsByPercentage((float)current / max);
    }

    public enum Type
    {
        Unassigned,

        MigrateBoat,

        FishingBoat
    }

    [Serializable]
    public struct ConstructionType
    {
        public GameObject parent;
        public GameObject[] parts;
    }
}
