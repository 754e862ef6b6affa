/*
 * Follower hut. On creation, Init fills a list of nearby child tiles, shuffles the poses of its
 * district buildings and announces a new city district; after loading, OnDeserialized reapplies
 * the saved poses. The hut also tracks selection highlighting from several sources, shows doctrine
 * decorations and rest particles, and hands child tiles out and back through TakeBabyTile and
 * ReturnBabyTile. follower must be assigned before Init or OnDeserialized, since both read it.
 */
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class Hut : MonoBehaviour, ITarget, IClaimable
{
    [ProtoContract]
    public class BuildingPlacement
    {
        /// <summary>
        /// The parameterless constructor lets the serializer create instances before filling the
        /// members.
        /// </summary>
        public BuildingPlacement()
        {
        }

        public BuildingPlacement(Vector3 pos, Quaternion rot)
        {
            this.pos = pos;
            this.rot = rot;
        }

        [ProtoMember(1)]
        public Vector3 pos;

        [ProtoMember(2)]
        public Quaternion rot;
    }
    
    public Tile centerTile => follower.homeTile;
    
    [ProtoMember(1)]
    public bool isClaimed { get; set; }

    /// <summary>
    /// Reads the select marker's active state.
    /// </summary>
    public bool IsHighlighted => selectNotification.activeSelf;

    public void Init()
    {
        name = "Hut for " + follower.name;

        babyTiles = Memory.New<List<Tile>>();
        CreateBabyTiles();

        RandomizeBuildingPlacement();

        var city = follower.homeCity;
        var tile = follower.homeTile;
        // The district index comes from the follower's home tile, looked up in the home city's
        // follower domain.
        EventManager.Invoke(new GameEvents.CityDistrictEvent {
            city = city,
            district = new CityDistrict {
                index = city.followerDomain.DistrictTileIndex(tile).value,
                state = CityDistrictState.Created }
        });
    }

    public void OnDeserialized()
    {
        name = "Hut for " + follower.name;

        // Saved data may hold no child tile list, so an empty one is created; it is not refilled
        // here.
        if (babyTiles == null)
        {
            babyTiles = Memory.New<List<Tile>>();
        }

        SetBuildingPlacements();
    }

    void RandomizeBuildingPlacement()
    {
        // Captures the prefab's authored poses and shuffles them, so the buildings swap places.
        // The shuffled list is serialized, which lets OnDeserialized restore the same layout.
        buildingPlacements = Memory.New<List<BuildingPlacement>>();
        for (int i = 0; i < this.districtBuildings.Length; i++)
        {
            var building = this.districtBuildings[i];
            buildingPlacements.Add(new BuildingPlacement(building.transform.localPosition, building.transform.localRotation));
        }

        buildingPlacements.Shuffle();

        SetBuildingPlacements();
    }

    void SetBuildingPlacements()
    {
        // Expects buildingPlacements to hold at least one entry per district building.
        for (int i = 0; i < this.districtBuildings.Length; i++)
        {
            var building = this.districtBuildings[i];
            building.transform.localPosition = buildingPlacements[i].pos;
            building.transform.localRotation = buildingPlacements[i].rot;
        }
    }

    /// <summary>
    /// Serializer factory. The context must be a SaveDataContext, and the hut is spawned without a
    /// parent.
    /// </summary>
    public static Hut Create(SerializationContext context)
    {
        var cityContext = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Hut>(cityContext.map.followerHutPrefab, (Transform)null);
    }

    public void EnableRestParticles()
    {
        foreach (var p in restParticles)
        {
            p.Play();
        }
    }

    public void DisableRestParticles()
    {
        foreach (var p in restParticles)
        {
            p.Stop();
        }
    }

    public void Select()
    {
        selectNotification.SetActive(true);
    }

    public void Deselect()
    {
        selectNotification.SetActive(false);
    }

    public void SetTargetHighlightActive(bool value)
    {
        targetNotification.SetActive(value);
    }

    public enum HighlightedBy
    {
        WordHighlight,
        FollowerSelection,
        Tutorial
    }

    private List<HighlightedBy> highlightedByObjects = Memory.New<List<HighlightedBy>>();
    /// <summary>
    /// Highlight sources are tracked as a set, so the hut stays selected until every source has
    /// removed itself. If WordHighlight and then Tutorial highlight it, removing WordHighlight
    /// keeps it selected and removing Tutorial deselects it. A repeated add does nothing.
    /// </summary>
    public void HighlightHut(HighlightedBy highlightingObject, bool p_highlight = true)
    {
        if (!p_highlight)
        {
            highlightedByObjects.Remove(highlightingObject);
            if (highlightedByObjects.Count == 0)
                Deselect();
        }
        else
        {
            if (!highlightedByObjects.Contains(highlightingObject))
            {
                highlightedByObjects.Add(highlightingObject);
                Select();
            }
        }
    }

    void EnableEntireGameObjectArray(GameObject[] array, bool enable = true)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i].SetActive(enable);
        }
    }

    public void DisableAllDecor()
    {
        EnableEntireGameObjectArray(this.hegemonyDecor, false);
        EnableEntireGameObjectArray(this.profiteersDecor, false);
        EnableEntireGameObjectArray(this.unitedDecor, false);
        EnableEntireGameObjectArray(this.maintainersDecor, false);
        EnableEntireGameObjectArray(this.flexibleDecor, false);
        EnableEntireGameObjectArray(this.preserversDecor, false);
    }

    /// <summary>
    /// Only turns sets on, so call DisableAllDecor first to show a single doctrine. Unlisted values
    /// change nothing.
    /// </summary>
    public void ActivateDecorByDoctrineType(DoctrineType p_type)
    {
        switch (p_type)
        {
            case DoctrineType.Hegemony:
                EnableEntireGameObjectArray(this.hegemonyDecor);
                break;
            case DoctrineType.Profiteers:
                EnableEntireGameObjectArray(this.profiteersDecor);
                break;
            case DoctrineType.United:
                EnableEntireGameObjectArray(this.unitedDecor);
                break;
            case DoctrineType.Maintainers:
                EnableEntireGameObjectArray(this.maintainersDecor);
                break;
            case DoctrineType.Flexible:
                EnableEntireGameObjectArray(this.flexibleDecor);
                break;
            case DoctrineType.Preservers:
                EnableEntireGameObjectArray(this.preserversDecor);
                break;
            default:
                break;
        }
    }

    [SerializeField]
    private ParticleSystem[] restParticles;

    [SerializeField]
    private GameObject selectNotification;

    [SerializeField]
    private GameObject targetNotification;

    [System.NonSerialized]
    public Follower follower;

    [Header("District buildings")]
    [SerializeField]
    private GameObject[] districtBuildings;

    [Header("Doctrine decorations")]
    [SerializeField]
    private GameObject[] hegemonyDecor;
    [SerializeField]
    private GameObject[] profiteersDecor;
    [SerializeField]
    private GameObject[] unitedDecor;
    [SerializeField]
    private GameObject[] maintainersDecor;
    [SerializeField]
    private GameObject[] flexibleDecor;
    [SerializeField]
    private GameObject[] preserversDecor;
    
    [ProtoMember(2)]
    private List<Tile> babyTiles;
    
    [ProtoMember(3)]
    private List<BuildingPlacement> buildingPlacements;

    public Tile TakeBabyTile()
    {
        // With no child tiles left, every caller gets the hut's own tile.
        if (babyTiles == null || babyTiles.Count == 0)
        {
            return this.centerTile;
        }

        // Random.Range with ints excludes the upper bound, so the index is always valid.
        return babyTiles.TakeAt(Random.Range(0, babyTiles.Count));
    }

    public void ReturnBabyTile(Tile tile)
    {
        // The centre tile is never added, since TakeBabyTile hands it out only as a fallback.
        // Duplicates are ignored.
        if (tile != centerTile)
        {
            if (!babyTiles.Contains(tile))
            {
                babyTiles.Add(tile);
            }
        }
    }

    /// <summary>
    /// Requires babyTiles to be non-null, as set up by Init.
    /// </summary>
    public void CreateBabyTiles()
    {
        babyTiles.Clear();
        CreateChildDomain(this.centerTile, babyTiles);
    }

    static void CreateChildDomain(Tile centerTile, List<Tile> list)
    {
        var followerValues = Values.follower;

        var island = centerTile.island;

        //Spawn some children in and around the hut
        var circleTiles = Smooth.Pools.ListPool<Tile>.Instance.Borrow();
        IslandGetters.GetCircle(island, circleTiles, centerTile.x, centerTile.y, followerValues.childDistanceFromHut);
        // Picks up to childrenMax tiles evenly spaced around the circle at childDistanceFromHut.
        // For example, 20 circle tiles and childrenMax 6 give increment 20 / 6 = 3 and indices 0,
        // 3, 6, 9, 12, 15.
        var childCount = Mathf.Min(followerValues.childrenMax, circleTiles.Count);
        list.Reserve(childCount);
        // When the circle is empty, the increment is zero, which avoids dividing by zero, and the
        // loop does not run.
        var increment = childCount > 0 ? circleTiles.Count / childCount : 0;
        for (int i = 0; i < childCount; i++)
        {
            list.Add(circleTiles[i * increment]);
        }

        Smooth.Pools.ListPool<Tile>.Instance.Release(circleTiles);
    }
}
