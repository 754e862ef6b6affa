/*
 * Holds one island's tiles, meshes, lodes, cities and helper components, and saves them with
 * protobuf. Generate builds a new island and OnDeserialized rebuilds a loaded one. Each fills the
 * flat tile list and the tiles2D grid, then sets up the decorator, coast grid, water, fish,
 * movement costs and colors in turn. Tile changes reach those subsystems through SetDirty, and the
 * costs grid feeds SimplePath and ClusteredAStar. Game-time hooks run an all-desert scan and a
 * city-building cooldown counter, and sea routes join a world-level path to coast-grid paths at
 * each end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Smooth.Pools;
using UnityEngine;
using ProtoBuf;
using Smooth.Slinq;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;
using Random = System.Random;

[SelectionBase]
[AddComponentMenu("Island/Island")]
[ProtoContract(AsReferenceDefault = true)]
public class Island : GameTimeSystem, IPeriodUpdate, ITimeUnitUpdate
{
    /// <summary>
    /// Exposes the GameObject name to protobuf so it is saved and restored with the island.
    /// </summary>
    [ProtoMember(6)]
    private string objectName { get { return name; } set { name = value; } }

    /// <summary>
    /// Reads and writes the transform position directly, so loading an island moves it.
    /// </summary>
    [ProtoMember(5)]
    private Vector3 position { get { return transform.position; } set { transform.position = value; } }

    /// <summary>
    /// Saved as references, so a Tile shared with lodes or threatTiles loads as one object.
    /// </summary>
    [NonSerialized, ProtoMember(3, AsReference = true)]
    public List<Tile> tiles;

    [NonSerialized, ProtoMember(4, AsReference = true)]
    public List<Lode> lodes;

    /// <summary>
    /// Meshes are kept in tile order, with three vertices per tile triangle; GetTileIndex relies on
    /// this.
    /// </summary>
    [NonSerialized, ProtoMember(2), IgnoreAutoProtobuf]
    public List<Mesh> meshes = Memory.New<List<Mesh>>();

    /// <summary>
    /// Not saved; OnDeserialized rebuilds it from each tile's x and y.
    /// </summary>
    [NonSerialized]
    public List2D<Tile> tiles2D;

    /// <summary>
    /// Parallel to tiles by index, filled from each tile's type at generation and on load; SetDirty
    /// does not update it.
    /// </summary>
    [NonSerialized]
    public Tile.Type[] tileTypes;

    [NonSerialized]
    public Tile.Flag[] tileFlags;

    [NonSerialized, ProtoMember(8, AsReference = true)]
    public List<City> cities = Memory.New<List<City>>();

    [NonSerialized]
    [ProtoMember(9)]
    public bool hasEverBeenInhabited;

    [NonSerialized]
    [ProtoMember(12)]
    public bool isVolcanic;

    public int widthCount { get { return tiles2D.Width; } }
    public int heightCount { get { return tiles2D.Height; } }
    public int totalTileCount { get { return tiles2D.Count; } }
    public int tileCount { get { return tiles.Count; } }

    [ProtoMember(15)]
    public int size; // this is very importnat for rivers, note that its a width and height that describe cell count, not world units

    /// <summary>
    /// Set just before saving, so data saved without this field loads with the fallback size in
    /// OnDeserialized.
    /// </summary>
    [ProtoMember(16)]
    private bool sizeWasSaved;

    public float tileSize { get { return generator.tileDistance; } }

    [NonSerialized]
    [ProtoMember(11)]
    public NewWater water;

    private IIslandGenerator generator;
    [NonSerialized]
    public WaterGenerator waterGenerator;

    [ProtoMember(14)]
    public Colors colors;

    [SerializeField]
    private bool enableDecorator = true;
    ProceduralDecorator decorator;

    ClusteredAStar astar;

    VolcanoGenerator volcanoGenerator;

    [NonSerialized]
    public CoastGrid coast;

    [NonSerialized]
    [ProtoMember(7)]
    public IslandFishManager fishManager;


    [NonSerialized]
    [ProtoMember(10)]
    public int mainLandIsleIndex;


    [NonSerialized]
    [ProtoMember(13, AsReference = true)]
    public List<Tile> threatTiles;

    /// <summary>
    /// Stays null until SetupAStar, so SetDirty skips cost updates before then; it has the same
    /// dimensions as tiles2D.
    /// </summary>
    List2D<int> costs;


    /// <summary>
    /// Counts time units since a city was built, capped at the cooldown; Generate starts it at the
    /// cap, so a new island can be settled at once.
    /// </summary>
    [NonSerialized]
    [ProtoMember(17)]
    public int timeSinceCityBuilt;

    [SerializeField]
    [ProtoMember(19)]
    MountainClouds mountainClouds;

    [ProtoMember(18)]
    private bool beenPopulatedBefore;

    public bool BeenPopulatedBefore { get { return beenPopulatedBefore; } }

    public bool CanCityBeBuiltByTime
    {
        get { return timeSinceCityBuilt >= Values.map.islandBuildCityCooldown; }
    }

    public bool CanCityBeBuilt
    {
        // Also needs no city to be under construction anywhere on the map.
        get { return CanCityBeBuiltByTime && !Map.current.IsCityBeingBuilt; }
    }

    /// <summary>
    /// Protobuf factory: makes a fresh island at the origin through the world's generator;
    /// deserialization then fills the saved fields and OnDeserialized rebuilds the rest.
    /// </summary>
    public static Island Create(SerializationContext context)
    {
        var saveDataContext = (SaveDataContext)context.Context;

        var island = saveDataContext.world.generator.CreateIsland(Vector3.zero);
        return island;
    }

    /// <summary>
    /// Generate and OnDeserialized use these cached components.
    /// </summary>
    void Awake()
    {
        generator = GetComponent<IIslandGenerator>();
        water = GetComponent<NewWater>();
        waterGenerator = GetComponent<WaterGenerator>();
        fishManager = GetComponent<IslandFishManager>();
        volcanoGenerator = GetComponent<VolcanoGenerator>();
    }

    void Start()
    {
    }

    /// <summary>
    /// Each frame flushes pending color changes and redraws decorations.
    /// </summary>
    void Update()
    {
        UpdateColors();
        UpdateDecorator();
    }

    /// <summary>
    /// Razed cities stay in the list, so this is true only if at least one city is not razed; an
    /// empty list gives false.
    /// </summary>
    public bool IsInhabited
    {
        get
        {
            foreach (var city in cities)
            {
                if (!city.isRazed)
                    return true;
            }
            return false;
        }
    }

    public void PeriodUpdate()
    {
        
        StartCoroutine(IsAllDessert());
    }

    public void TimeUnitUpdate()
    {
        UpdateMigrationCooldown();
    }

    #region Debugging

    [System.Diagnostics.Conditional("DEBUG_TILE_POINT")]
    public void PingTile(Tile tile)
    {
    }

    [System.Diagnostics.Conditional("DEBUG_TILE_POINT")]
    public void PingTiles(IEnumerable<Tile> tileList)
    {
    }

    #endregion

    #region Tile accessors

    /// <summary>
    /// Tiles follow mesh order, one per three vertices, so earlier meshes' triangle counts are
    /// added. Example: meshes of 300 and 600 vertices, mesh 2, triangle 5 gives 5 + 100 + 200 =
    /// 305.
    /// </summary>
    public int GetTileIndex(int meshIndex, int triangleIndex)
    {
        var tileIndex = triangleIndex;
        for (var i = 0; i < meshIndex; i++)
        {
            tileIndex += meshes[i].vertexCount / 3;
        }
        return tileIndex;
    }

    public Tile GetTile(int meshIndex, int triangleIndex)
    {
        var tileIndex = GetTileIndex(meshIndex, triangleIndex);
        // An index past the tile list gives null rather than an exception.
        if (tileIndex < tiles.Count)
            return tiles[tileIndex];
        return null;
    }

    public Tile GetTile(Point point)
    {
        // Out-of-grid points give null; in-grid cells may still hold null.
        if (tiles2D.IsInBounds(point.x, point.y))
            return tiles2D[point.x, point.y];
        return null;
    }



    #endregion



    #region ResourceNodes

    /// <summary>
    /// Scans the four map-wide ore lists and returns false on the first node centered on this
    /// island whose amount is not None. Depleted nodes don't count.
    /// </summary>
    public bool HasNoOre()
    {
        var allNodes = Map.current.goldOres;
        foreach (var node in allNodes)
        {
            if (node.centerTile.island == this && node.GetResourceAmount != Ore.ResourceAmount.None)
                return false;
        }
        allNodes = Map.current.obsidianOres;
        foreach (var node in allNodes)
        {
            if (node.centerTile.island == this && node.GetResourceAmount != Ore.ResourceAmount.None)
                return false;
        }
        allNodes = Map.current.gemOres;
        foreach (var node in allNodes)
        {
            if (node.centerTile.island == this && node.GetResourceAmount != Ore.ResourceAmount.None)
                return false;
        }
        allNodes = Map.current.metalOres;
        foreach (var node in allNodes)
        {
            if (node.centerTile.island == this && node.GetResourceAmount != Ore.ResourceAmount.None)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Appends each ore type at most once, in the order gold, obsidian, gem, metal, whatever the
    /// remaining amount. The list is not cleared first.
    /// </summary>
    public void GetOreTypesOnIsland(List<OreType> result)
    {
        var nodes = Map.current.goldOres;
        foreach (var node in nodes)
        {
            if (node.centerTile.island == this)
            {
                result.Add(OreType.Gold);
                break;
            }
        }
        nodes = Map.current.obsidianOres;
        foreach (var node in nodes)
        {
            if (node.centerTile.island == this)
            {
                result.Add(OreType.Obsidian);
                break;
            }
        }
        nodes = Map.current.gemOres;
        foreach (var node in nodes)
        {
            if (node.centerTile.island == this)
            {
                result.Add(OreType.Gem);
                break;
            }
        }
        nodes = Map.current.metalOres;
        foreach (var node in nodes)
        {
            if (node.centerTile.island == this)
            {
                result.Add(OreType.Metal);
                break;
            }
        }
    }

    /// <summary>
    /// Appends matches without clearing result.
    /// </summary>
    public void GetLodesByType(OreType type, List<Lode> result)
    {
        for (var i = 0; i < lodes.Count; i++)
        {
            if (lodes[i].type == type)
            {
                result.Add(lodes[i]);
            }
        }
    }

    /// <summary>
    /// Walks the lodes of the type and their tiles in order. It offers Map.GenerateOre the first
    /// unclaimed, flag-free tile, and that call can still refuse. It stops at the first success,
    /// and the pooled list is returned on both exits.
    /// </summary>
    public bool SpawnOreOfType(OreType type, GameObject feedBack = null)
    {
        var map = Map.current;
        var avaliableLodes = ListPool<Lode>.Instance.Borrow();
        GetLodesByType(type, avaliableLodes);
        for (var j = 0; j < avaliableLodes.Count; j++)
        {
            for (var i = 0; i < avaliableLodes[j].tiles.Count; i++)
            {
                var lode = avaliableLodes[j];
                var tile = lode.tiles[i];
                if (!tile.isClaimed && !tile.HasAnyFlag() &&
                    map.GenerateOre(tile, lode.tiles, lode, type, feedBack))
                {
                    ListPool<Lode>.Instance.Release(avaliableLodes);
                    return true; //return if we have spawned an ore
                }
            }
        }
        ListPool<Lode>.Instance.Release(avaliableLodes);
        return false;
    }

    #endregion
    /// <summary>
    /// Checks whether every tile has one of the listed types. It stops silently at the first other
    /// type and handles 20 listed tiles per frame, so tiles can change while it runs. The
    /// AllDessert event fires only when the whole list matches and the island has any city, razed
    /// or not.
    /// </summary>
    IEnumerator IsAllDessert()
    {
       
        int tilePerFrame = 20;
        int count = 0;
        for (int i = 0; i < tiles.Count; i++)
        {
            switch (tiles[i].type)
            {
                case Tile.Type.Desert:
                case Tile.Type.Farm:
                case Tile.Type.FarmExtra:
                case Tile.Type.Coast:
                case Tile.Type.CoastSeaEdge:
                case Tile.Type.MineFloor:
                case Tile.Type.MineWall:
                case Tile.Type.Mountain:
                case Tile.Type.MountainEdge:
                case Tile.Type.Ocean:
                case Tile.Type.Volcanic:
                case Tile.Type.Empty:
                    count++;
                    if (count == tilePerFrame)
                    {
                        count = 0;
                        yield return null;
                    }
                    break;
                default:
                    yield break;
            }
        }

        if(cities.Count > 0)
        EventManager.Invoke<GameEvents.IslandEvent>(
            GameEvents.IslandEvent.OnIslandEvent(GameEvents.IslandEvent.IslandEvntType.AllDessert));
    }

    #region pathfinding

    /// <summary>
    /// A tile on another island logs an error and leaves result unchanged.
    /// </summary>
    public void FindPath(Tile start, Tile goal, List<Point> result, bool onlySimple = false)
    {
        if (start.island != goal.island)
        {
            Debug.LogError("Island mismatch");
            return;
        }

        // Tries the cheap path over the costs grid first.
        SimplePath.Find(start, goal, costs, result);
        // for debugging imperfect results, just set simple path to return true always
        var found = result.Count > 0;
        // Count as complete only when the simple path is non-empty and ends at goal; otherwise
        // clear it and fall back to ClusteredAStar, unless onlySimple keeps the partial simple
        // result.
        var complete = !found || result.Last() == goal;
        var isComplete = found && complete;
        if (!isComplete && !onlySimple)
        {
            result.Clear();
            astar.FindPath(start, goal, result);
        }
    }

    /// <summary>
    /// Any returned point counts as possible. With onlySimple, a partial simple path that misses
    /// the goal also counts.
    /// </summary>
    public bool IsPathPossible(Tile fromTile, Tile toTile, bool onlySimple = false)
    {
        var result = ListPool<Point>.Instance.Borrow();
        FindPath(fromTile, toTile, result, onlySimple);
        var possible = result.Count > 0;
        ListPool<Point>.Instance.Release(result);
        return possible;
    }

    /// <summary>
    /// Returns the number of path points, 0 when none is found.
    /// </summary>
    public int PathLength(Tile fromTile, Tile toTile, bool onlySimple = false)
    {
        var result = ListPool<Point>.Instance.Borrow();
        FindPath(fromTile, toTile, result, onlySimple);
        int pathLength = result.Count;
        ListPool<Point>.Instance.Release(result);
        return pathLength;
    }

    #endregion

    #region Sea routes


    public bool IsSeaPathPossible(Vector2 fromPos, Island toIsland, Vector2 toPos)
    {
        var path = ListPool<Vector2>.Instance.Borrow();
        FindSeaPath(fromPos, toIsland, toPos, path);
        // More than two points are needed to count as a route.
        bool found = path.Count > 2;
        ListPool<Vector2>.Instance.Release(path);
        return found;
    }

    /// <summary>
    /// Snaps both ends to the nearest free sea cell and asks the world for a route. It then drops
    /// waypoints that fall inside this island's coast grid and puts a coast-grid path from the
    /// start to the first remaining waypoint in front of them. For another island it trims that
    /// island's grid area and appends a path on its grid to the end point.
    /// </summary>
    public void FindSeaPath(Vector2 fromPos, Island toIsland, Vector2 toPos, List<Vector2> path)
    {
        var from = coast.GetClosestFreeSea(fromPos);
        var to = coast.GetClosestFreeSea(toPos);
        World.GetInstance().FindSeaPath(this, from, toIsland, to, path);

        var bufPoints = ListPool<Point>.Instance.Borrow();

        path.RemoveAll(coast.isInside);
        var fromPoint = coast.GetCellFromPosition(from);
        var toPoint = coast.GetCellFromPosition(path.Count > 0 ? coast.GetClosestFreeSea(path[0]) : to);
        coast.FindPath(fromPoint, toPoint, bufPoints);
        path.Reserve(bufPoints.Count);
        for (var i = 0; i < bufPoints.Count; i++)
        {
            // Inserting at i keeps the coast path in order ahead of the world waypoints.
            path.Insert(i, coast.GetPositionFromCell(bufPoints[i]));
        }
        if (toIsland != this)
        {
            path.RemoveAll(toIsland.coast.isInside);
            var fromPointT = toIsland.coast.GetCellFromPosition(path.Count > 0 ? path.Last() : from);
            var toPointT = toIsland.coast.GetCellFromPosition(to);
            bufPoints.Clear();
            toIsland.coast.FindPath(fromPointT, toPointT, bufPoints);
            path.Reserve(bufPoints.Count);
            for (var i = 0; i < bufPoints.Count; i++)
            {
                path.Add(toIsland.coast.GetPositionFromCell(bufPoints[i]));
            }
        }

        ListPool<Point>.Instance.Release(bufPoints);
    }

    #endregion

    #region Dirtying

    [Flags]
    public enum DirtyMode
    {
        Color = 1,
        Decoration = 2,
        Cost = 4,
        /// <summary>
        /// ~0 sets every bit, so All covers any flag added later.
        /// </summary>
        All = ~0
    }

    /// <summary>
    /// Forwards only to subsystems whose bit is set and that exist; colors must be initialized and
    /// costs need SetupAStar to have run.
    /// </summary>
    public void SetDirty(int tileIndex, DirtyMode dirty = DirtyMode.All)
    {
        if (decorator && (dirty & DirtyMode.Decoration) != 0)
            decorator.SetDirty(tileIndex);
        if (colors && colors.IsInitialized && (dirty & DirtyMode.Color) != 0)
            colors.SetDirty(tileIndex);
        if (costs != null && (dirty & DirtyMode.Cost) != 0)
            UpdateCost(tileIndex);
    }

    public void SetDirty(Tile tile, DirtyMode dirty = DirtyMode.All)
    {
        if (decorator && (dirty & DirtyMode.Decoration) != 0)
            decorator.SetDirty(tile);
        if (colors && colors.IsInitialized && (dirty & DirtyMode.Color) != 0)
            colors.SetDirty(tile);
        if (costs != null && (dirty & DirtyMode.Cost) != 0)
            UpdateCost(tile);
    }

    public void SetDirty(IEnumerable<Tile> tiles, DirtyMode dirty = DirtyMode.All)
    {
        if (decorator && (dirty & DirtyMode.Decoration) != 0)
            decorator.SetDirty(tiles);
        if (colors && colors.IsInitialized && (dirty & DirtyMode.Color) != 0)
            colors.SetDirty(tiles);
        if (costs != null && (dirty & DirtyMode.Cost) != 0)
            UpdateCost(tiles);
    }

    #endregion

    #region Updates

    // Updating
    private void UpdateColors()
    {
        if (colors && colors.IsInitialized)
            colors.UpdateTiles();
    }

    private void UpdateDecorator()
    {
        if (decorator)
            decorator.UpdateAndRender();
    }

    #endregion

    #region Pathfinding

    /**
     * Creates a 2D array of ints representing the movement weights for the tiles in this island, then uses that to build
     * an AStar calculator. This looks like it should be a static method, but I didn't want to keep allocating massive arrays.
     */
    private void SetupAStar()
    {
        // One cost per grid cell, read from each tile as it stands now; later tile changes must be
        // pushed through SetDirty with Cost.
        costs = new List2D<int>(tiles2D.Width, tiles2D.Height);
        for (int i = 0, count = tiles2D.Count; i < count; i++)
        {
            costs[i] = tiles2D[i].GetCost();
        }

        astar = new ClusteredAStar(costs);
    }

    /// <summary>
    /// Here the index is the flat tile-list index, not a grid index.
    /// </summary>
    private void UpdateCost(int tileIndex)
    {
        UpdateCost(tiles[tileIndex]);
    }

    private void UpdateCost(Tile tile)
    {
        var newCost = tile.GetCost();
        costs[tile.x, tile.y] = newCost;
    }

    private void UpdateCost(IEnumerable<Tile> tiles)
    {
        foreach (var tile in tiles)
            UpdateCost(tile);
    }

    #endregion

    // Generation
    public IEnumerator Generate(int islandIndex, int islandCount, int volcanicCount)
    {
        // Reports 8 progress steps per island within the total. Example: island index 2 of 4 gives
        // 32 steps, starting at 16, which is half done.
        size = Values.island.islandSize;

        var totalSteps = 8 * islandCount;
        var stepsDone = islandIndex * 8;

        name = string.Format("Island {0}", islandIndex + 1); //rename the island for nicer identification in the unity inspector
        timeSinceCityBuilt = Values.map.islandBuildCityCooldown;

        // Returns null, so each yield of nextStep shows the label and then waits one frame.
        Func<string, IEnumerator> nextStep = text =>
        {
            LoadingScreen.SetSubProgress(stepsDone++ / (float)totalSteps, "{0} - {1}", name, text);
            return null;
        };

        // generator the island
        yield return nextStep("generating mesh");
        generator.Generate(out tiles, out tiles2D, meshes, out mainLandIsleIndex, size);

        var tileCount = tiles.Count;
        // Parallel arrays are filled only after the generator has set the type of every tile.
        tileTypes = new Tile.Type[tileCount];
        tileFlags = new Tile.Flag[tileCount];
        for (var i = 0; i < tileCount; i++)
        {
            var tile = tiles[i];
            tile.island = this;
            tileTypes[i] = tile.type;
            tileFlags[i] = tile.flags;
        }

        yield return nextStep("volcanoes");
        volcanoGenerator.GenerateVolcanoes(this, volcanicCount, Values.island.volcanoRadius.RandomValue());

        yield return nextStep("decorating");
        // With enableDecorator off the decorator stays null, and SetDirty and Update skip it.
        decorator = enableDecorator ? GetComponent<ProceduralDecorator>() : null;
        if (decorator)
            decorator.Setup();

        UpdateDecorator();

        yield return nextStep("coast");
        coast = GetComponent<CoastGrid>();
        if (coast)
        {
            // The coast grid is square, island size times tile spacing, in world units.
            var diag = Values.island.islandSize * generator.tileDistance;
            coast.Setup(diag, diag);
        }
        
        yield return nextStep("lakes and rivers");
        if (water)
            water.Initialize();
        if (waterGenerator)
            yield return waterGenerator.GenerateCoroutine();

        yield return nextStep("fishes");
        fishManager.Initialize();

        yield return nextStep("paths");
        // Built after the water step so the costs read the coast and river types it sets.
        SetupAStar();

        yield return nextStep("coloring");
        if (colors)
        {
            colors.Setup(meshes);
        }

        colors.GetVolcanicTileNeighbours();

        colors.UpdateAllTilesNow();
    }

    // Serialization
    [ProtoBeforeSerialization]
    void OnSerialize()
    {
        sizeWasSaved = true;
    }

    [ProtoAfterDeserialization]
    void OnDeserialized()
    {
        if (!sizeWasSaved) 
            size = 300;

        #region set up stuff

        // basic setup
        tiles2D = new List2D<Tile>(size * 2, size);
        // The vertex array is fetched again only when the tile's mesh index changes.
        var meshIndex = -1;
        Vector3[] meshVertices = null;
        var gtrans = generator.parent;
        var tileCount = tiles.Count;
        tileTypes = new Tile.Type[tileCount];
        tileFlags = new Tile.Flag[tileCount];

        for (var i = 0; i < tileCount; i++)
        {
            var tile = tiles[i];
            if (tile.meshIndex != meshIndex)
            {
                meshIndex = tile.meshIndex;
                meshVertices = meshes[meshIndex].vertices;
            }
            // Index is reset to the list position, which GetTileIndex and SetDirty(int) use.
            tile.index = i;
            // Corners come from saved mesh vertices through the generator's parent transform into
            // world space; point is their centroid.
            tile.a = gtrans.TransformPoint(meshVertices[tile.vertexIndex]);
            tile.b = gtrans.TransformPoint(meshVertices[tile.vertexIndex + 1]);
            tile.c = gtrans.TransformPoint(meshVertices[tile.vertexIndex + 2]);
            tile.point = (tile.a + tile.b + tile.c) / 3;
            tile.island = this;
            tileTypes[i] = tile.type;
            tileFlags[i] = tile.flags;
            tiles2D[tile.x, tile.y] = tile;
        }

        // Vertex data not in the save is rebuilt for each mesh: generated UVs, zeroed colors and
        // uv2, normals, bounds and tangents. Then the mesh object is created.
        for (int count = meshes.Count, i = 0; i < count; i++)
        {
            var mesh = meshes[i];
            var uvs = Memory.NewArray<Vector2>(mesh.vertexCount);
            generator.GenerateUVsFromIslandMesh(mesh, ref uvs);
            mesh.colors32 = Memory.NewArray<Color32>(mesh.vertexCount);
            mesh.uv = uvs;
            mesh.uv2 = Memory.NewArray<Vector2>(mesh.vertexCount);

            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            mesh.RecalculateTangents();
            generator.CreateMeshObject(i, mesh);
        }

        decorator = enableDecorator ? GetComponent<ProceduralDecorator>() : null;
        if (decorator)
            decorator.Setup();

        UpdateDecorator();

        coast = GetComponent<CoastGrid>();
        if (coast)
        {
            var diag = Values.island.islandSize * generator.tileDistance;
            coast.Setup(diag, diag);
        }

        if (waterGenerator)
        {
            waterGenerator.OnDeserialized();
        }
        water.OnDeserialized();
        water.GenerateUv2sForRivers();

        fishManager.OnDeserialized();

        SetupAStar();

        if (colors)
        {
            colors.Setup(meshes);
            // Unlike Generate, colors are refreshed here only when initialized.
            if (colors.IsInitialized)
                colors.UpdateAllTilesNow();
        }

        // Lodes are saved separately, so the back reference to the island is set again here.
        foreach (var lode in lodes)
        {
            lode.island = this;
        }

        mountainClouds.OnDeserialized();

        #endregion
    }

    public bool TileIsOnMainLand(Tile tile)
    {
        return tile.isleIndex == mainLandIsleIndex;
    }

    public void FillListWithMainLandTiles(List<Tile> list)
    {
        foreach (var tile in tiles)
        {
            if (tile.OnMainLand)
                list.Add(tile);
        }
    }

    public void FillListWithMainLandTiles(List<ITarget> list)
    {
        foreach (var tile in tiles)
        {
            if (tile.OnMainLand)
                list.Add(tile);
        }
    }

    #region Migration

    private void UpdateMigrationCooldown()
    {
        // Climbs one per time unit and stops at the cooldown, so it never overflows.
        if (timeSinceCityBuilt < Values.map.islandBuildCityCooldown)
            timeSinceCityBuilt++;
    }

    public void ActivateCityBuiltCooldown()
    {
        // The island then needs the full islandBuildCityCooldown in time units before
        // CanCityBeBuiltByTime is true again.
        timeSinceCityBuilt = 0;
    }

    #endregion

    public void SetToPopulated()
    {
        beenPopulatedBefore = true;
    }

    /// <summary>
    /// Destroys the meshes this island holds, since Unity objects are not freed with the component,
    /// and drops the tile references.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < meshes.Count; i++)
        {
            Destroy(meshes[i]);
        }
        meshes = null;

        tiles = null;
        tiles2D = null;
    }

    public int GetTotalMineWork(OreType oreType)
    {
        return Map.current.GetTotalMineWork(oreType, this);
    }
}
