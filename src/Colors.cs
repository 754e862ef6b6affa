/*
 * Paints island tiles by writing per-vertex colors into the island meshes, choosing each color
 * from a display mode, the tile type, water energy and nearness to volcanic or land tiles. Setup
 * must run first, since it captures the meshes, their color buffers and the update queue. Callers
 * then mark tiles dirty with SetDirty, which queues their indices. UpdateTiles drains that queue
 * in a coroutine that colors a bounded number of tiles per frame and periodically pushes the
 * buffers back to the meshes. GetColor picks a base color and DiscreteDampen quantizes, blends or
 * overrides it, while volcanic edge layers are built by GetVolcanicTileNeighbours and carried
 * through protobuf-net callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ProtoBuf;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Debug = UnityEngine.Debug;

#pragma warning disable 0162

[AddComponentMenu("Island/Colors")]
[RequireComponent(typeof(Island))]
[ProtoContract(AsReferenceDefault = true)]
public class Colors : MonoBehaviour {
    #region Custom types
    /// <summary>
    /// Selects how GetColor colors tiles; only Normal uses the river, lake and tile-type palette
    /// plus discrete dampening, and WaterDrainage falls back to it for tiles that were not drained.
    /// </summary>
    public enum Mode {
        Normal,
        Random,
        Rainbow,
        Claims,
        DistanceFromWater,
        EnergyLevels,
        WaterDrainage
    }

    /// <summary>
    /// Pairs an energy modifier with its display color; EnergyModifierColor scans the array in
    /// order and the first matching entry wins.
    /// </summary>
    [Serializable]
    struct EnergyModifierColorTuple {
        public NewWater.EnergyModifierID energyModifier;
        public Color32 color;
    }
    #endregion

    #region Variables
    #region Serialized private
    [SerializeField, Space()]
    EnergyModifierColorTuple[] energyModifierColor;
    [Header("Colors")]
    [SerializeField] Color32 desertColor = Color.yellow;
    [SerializeField] Color32 savannahColor = Color.yellow;
    [SerializeField] Color32 dryJungleColor = Color.green;
    [SerializeField] Color32 jungleColor = Color.green;
    [SerializeField, Space()] Color32 snowColor = Color.white;
    [SerializeField] Color32 lakeColor = Color.blue;
    [SerializeField] Color32 mountainColor = Color.gray;
    [SerializeField] Color32 coastColor = Color.magenta;
    [SerializeField] Color32 volcanicColor = Color.black;
    /// <summary>
    /// River and dry river colors are not serialized, so they always keep these values; river tiles
    /// get alpha zero.
    /// </summary>
    Color32 riverColor = new Color32(0, 0, 0, 0);
    Color32 dryRiverColor = new Color32(0, 0, 0, 255);
    [SerializeField, Space()] Color32 farmColor = Color.black;
    [SerializeField] Color32 mineFloorColor = Color.gray;
    [SerializeField] Color32 mineWallColor = Color.black;
    [SerializeField] Color32 redEarthColor = Color.red;
    [SerializeField, Space()] Color32 errorColor = Color.magenta;
    [Header("Blend")]
    [SerializeField, Range(0, 1)] float desertBlend = 0.4f;
    [SerializeField, Range(0, 1)] float savannahBlend = 0.6f;
    [SerializeField, Range(0, 1)] float dryJungleBlend = 0.6f;
    /// <summary>
    /// Number of bands the blend toward the next wetter biome is quantized into.
    /// </summary>
    [SerializeField, Range(1, 10)] int discreteSteps = 5;
    [SerializeField, Space()] [Range(0, 6)]
    int coastBlendCheckRadius = 3;
    [SerializeField] [Range(0, 6)]
    float coastBlendCheckRadiusMultiplier = 2;
    [SerializeField, Space()]
    int numVolcanicEdgeFades = 5;
    /// <summary>
    /// These carry the volcanic edge layers through protobuf-net: OnSerialize fills them from
    /// volcanicEdgeNeighbours and OnDeserialized moves them back, then sets them to null.
    /// </summary>
    [ProtoMember(1)]
    HashSet<Tile> volcanicLayer1;
    [ProtoMember(2)]
    HashSet<Tile> volcanicLayer2;
    [ProtoMember(3)]
    HashSet<Tile> volcanicLayer3;
    [ProtoMember(4)]
    HashSet<Tile> volcanicLayer4;
    [ProtoMember(5)]
    HashSet<Tile> volcanicLayer5;
    [ProtoMember(6)]
    HashSet<Tile> volcanicLayer6;
    #endregion

    public Mode pingMode = Mode.Rainbow;
    [Header("Modes")]
    public Mode mode;
    public bool alwaysUpdate;

    /// <summary>
    /// Height band for mountain snow: tiles at mountainSnowMin get no snow from height, and tiles
    /// at mountainSnowMax get the full height share.
    /// </summary>
    [HideInInspector]
    public float mountainSnowMax;
    [HideInInspector]
    public float mountainSnowMin;

    /// <summary>
    /// Layer k holds tiles k+1 steps out from volcanic ground; it stays null until
    /// GetVolcanicTileNeighbours or OnDeserialized runs.
    /// </summary>
    private HashSet<Tile>[] volcanicEdgeNeighbours;

    int tileCountX;
    int tileCountY;
    List<Mesh> meshes;
    /// <summary>
    /// One color buffer per mesh, indexed like meshes; SetColor writes here and UpdateMeshColor
    /// assigns the buffers to the meshes.
    /// </summary>
    Color32[][] colorArray;
    /// <summary>
    /// Handle of the running update coroutine, or null; UpdateTiles only starts a new one while
    /// this is null.
    /// </summary>
    Coroutine routine;
    Island island;
    NewWater water;
    GameTime gameTime;
    /// <summary>
    /// Indices into island.tiles of tiles waiting to be recolored.
    /// </summary>
    UniqueQueue<int> updateQueue;
    /// <summary>
    /// Base tiles per frame for the update routine, scaled up by game time scale; the next constant
    /// is the number of yields between mesh uploads.
    /// </summary>
    const int UpdateTileColors_TilesPerFrame = 100;
    const int UpdateTileColors_MeshUpdateFrameCount = 60;
    #endregion

    #region Getters/Setters
    /// <summary>
    /// Mixes the tile's own biome color with the modifier's color by tileToDrainColorRatio. With a
    /// ratio of 0.25, the neutral color is scaled to 75% and the modifier color to 25%, then the
    /// two are summed with clamping. An unknown modifier, or a tile type not listed here such as
    /// Ocean, gives errorColor.
    /// </summary>
    public Color32 EnergyModifierColor(NewWater.EnergyModifierID energyModifier, Tile tile)
    {
        IslandValues islandValues = Values.island;
        foreach (var tuple in energyModifierColor)
        {
            if (tuple.energyModifier == energyModifier)
            {
                // Get the "neutral" tile color.
                Color32 neutralColor = new Color32(255, 255, 255, 255);
                switch (tile.type)
                {
                    case Tile.Type.Desert:         neutralColor = desertColor; break;
                    case Tile.Type.Savannah:       neutralColor = savannahColor; break;
                    case Tile.Type.DryJungle:      neutralColor = dryJungleColor; break;
                    case Tile.Type.Jungle:         neutralColor = jungleColor; break;
                    case Tile.Type.Farm:           neutralColor = farmColor; break;
                    case Tile.Type.FarmExtra:      neutralColor = farmColor; break;
                    case Tile.Type.MineFloor:      neutralColor = mineFloorColor; break;
                    case Tile.Type.MineWall:       neutralColor = mineWallColor; break;
                    case Tile.Type.Mountain:       neutralColor = mountainColor; break;
                    case Tile.Type.MountainEdge:   neutralColor = mountainColor; break;
                    case Tile.Type.Coast:          neutralColor = coastColor; break;
                    case Tile.Type.CoastSeaEdge:   neutralColor = coastColor; break;
                    case Tile.Type.Volcanic:       neutralColor = volcanicColor; break;
                    default:
                        Debug.LogErrorFormat(this, "Unimplemented tile type ({0}) in Colors.GetColor", tile.type);
                        return errorColor;
                }

                // Darken the color a bit to make the draining colors stand out more.
                neutralColor = neutralColor.ColorFractionRGB(1 - islandValues.tileToDrainColorRatio);
                Color32 drainageColor = tuple.color.ColorFractionRGB(islandValues.tileToDrainColorRatio);
                return neutralColor.AddColorClampedRGB(drainageColor);
            }
        }
        return errorColor;
    }
    /// <summary>
    /// Returns the raw modifier color, or errorColor when no entry matches.
    /// </summary>
    public Color32 EnergyModifierColor(NewWater.EnergyModifierID energyModifier) {
        foreach (var tuple in energyModifierColor)
            if (tuple.energyModifier == energyModifier)
                return tuple.color;
        return errorColor;
    }

    public bool IsInitialized {
        get {
            return initialized;
        }
    }
    #endregion

    #region Unity methods
    void Awake() {
        island = GetComponent<Island>();
        water = GetComponent<NewWater>();
    }

    void OnEnable() {
        // GameTime is looked up only while unset; UpdateTilesRoutine later reads its timeScale.
        if (!gameTime) {
            gameTime = GameTime.GetInstance();
            if (!gameTime) {
                Debug.LogWarning("Could not find GameTime", this);
            }
        }
    }
    #endregion

    /// <summary>
    /// Must run before any SetDirty or update call, because the queue and color buffers are created
    /// here. The queue is sized to one slot per grid position.
    /// </summary>
    public void Setup(List<Mesh> meshes) {
        this.meshes = meshes;
        this.colorArray = Memory.NewArray<Color32[]>(meshes.Count);
        this.tileCountX = island.widthCount;
        this.tileCountY = island.heightCount;
        this.updateQueue = new UniqueQueue<int>(tileCountX * tileCountY);

        for (int i = 0, count = meshes.Count; i < count; i++) {
            Mesh mesh = meshes[i];
            // Buffers start from the mesh's existing colors, so tiles that are never colored keep
            // them.
            Color32[] colors = mesh.colors32;
            this.colorArray[i] = colors;
        }

        // OrderBy on a bool key sorts false first, so inland tiles are queued before coast and
        // below-sea tiles. OrderBy is stable, so the order within each group is kept.
        SetDirty(island.tiles.OrderBy(TileHelpers.IsCoastOrBelowSea));
        initialized = true;
    }

    #region SetDirty methods
    public void SetDirty(int tileIndex) {
        updateQueue.Enqueue(tileIndex);
    }

    public void SetDirty(Tile tile) {
        updateQueue.Enqueue(tile.index);
    }

    public void SetDirty(IEnumerable<Tile> tiles) {
        foreach (Tile tile in tiles) {
            updateQueue.Enqueue(tile.index);
        }
    }
    #endregion

    [Conditional("DEBUG_TILE_POINT")]
    public void PingTile(Tile tile) { }
    [Conditional("DEBUG_TILE_POINT")]
    public void PingTiles(IEnumerable<Tile> tileList) { }

    #region Update Triggers
    /// <summary>
    /// Starts at most one coroutine. Calls made while one runs do nothing, and the running one
    /// picks up newly queued tiles because it loops until the queue is empty.
    /// </summary>
    public void UpdateTiles() {
        if (routine == null && updateQueue.Count > 0) {
            Coroutine started = StartCoroutine(UpdateTilesRoutine(UpdateTileColors_TilesPerFrame));
            // A routine that emptied the queue has already finished and cleared the handle.
            if (updateQueue.Count > 0) {
                routine = started;
            }
        }
    }

    /// <summary>
    /// Stops the paced routine and drains the whole queue in one call with a per-frame budget of
    /// ten million, so no yield is reached for any smaller queue.
    /// </summary>
    public void UpdateAllTilesNow() {
        if (updateQueue.Count > 0) {
            StopCurrentRoutine();
            CoroutineHelper.ExecuteCoroutineNow(UpdateTilesRoutine(10000000));
        }
    }

    public void StopCurrentRoutine() {
        if (routine != null) {
            StopCoroutine(routine);
            routine = null;
        }
    }

    /// <summary>
    /// Yields the current handle; when no routine runs it is null, and the caller resumes on the
    /// next frame.
    /// </summary>
    public IEnumerator WaitForFinishedRoutine() {
        yield return routine;
    }
    #endregion

    IEnumerator UpdateTilesRoutine(int tilesPerFrame) {
        // The budget is scaled by time scale but never reduced: at timeScale 2, 100 becomes 200
        // tiles per frame, while at 0.5 it stays 100.
        tilesPerFrame = Mathf.CeilToInt(tilesPerFrame * Mathf.Max(gameTime.timeScale, 1f));
        List<Tile> tiles = island.tiles;
        int meshIndex = -1;
        Color32[] colors = null;
        int updateIndex = 0;
        int frameAcc = 0;
        int breaksAcc = 0;
        // The queue is re-checked on every pass, so tiles marked dirty while the routine is
        // suspended are handled in the same run.
        while (updateQueue.Count > 0) {
            // Limit how many tiles we do in a frame to try to speed up the
            // process.
            if (frameAcc++ == tilesPerFrame) {
                // We have to assign the new colors to the meshes every so
                // many times in case we run too long without doing that.
                if (breaksAcc++ == UpdateTileColors_MeshUpdateFrameCount) {
                    // breaksAcc post-increments before the compare, so the upload happens on the
                    // 61st yield since the previous one. frameAcc works the same way, giving
                    // exactly tilesPerFrame tiles between yields.
                    breaksAcc = 0;
                    UpdateMeshColor();
                }
                frameAcc = 0;
                yield return null;
            }

            int index = updateQueue.Dequeue();
            Tile tile = tiles[index];
            // updateIndex counts tiles in this run and only feeds Rainbow's hue; meshIndex and
            // colors carry the cached buffer between calls.
            SetColor(tile, updateIndex++, tileCountY, mode, ref meshIndex, ref colors);
        }

        // Make sure the last tiles of the update actually update the display.
        UpdateMeshColor();
        // Cleared here so UpdateTiles can start a new routine; StopCurrentRoutine clears it when
        // stopping early.
        routine = null;
    }

    /// <summary>
    /// Assigns each buffer to its mesh; colors written by SetColor only show on screen after this.
    /// </summary>
    void UpdateMeshColor() {
        for (int i = 0; i < meshes.Count; i++) {
            Mesh mesh = meshes[i];
            mesh.colors32 = colorArray[i];
        }
    }

    /// <summary>
    /// Colors a list in order, passing each position and the list size so Rainbow spreads its hues
    /// across the list.
    /// </summary>
    void SetColors(IList<Tile> tiles, Mode mode, ref int meshIndex, ref Color32[] colors) {
        for (int count = tiles.Count, i = 0; i < count; i++) {
            Tile tile = tiles[i];
            SetColor(tile, i, count, mode, ref meshIndex, ref colors);
        }
    }

    void SetColors(IList<Tile> tiles, Mode mode) {
        // Starting with no cached mesh forces the first tile to load its buffer.
        int dummyMeshIndex = -1;
        Color32[] dummyColors = null;
        SetColors(tiles, mode, ref dummyMeshIndex, ref dummyColors);
    }

    /// <summary>
    /// Each tile owns three consecutive vertices starting at vertexIndex, and all three get the
    /// same color, so the triangle is flat. meshIndex and colors act as a cache, refetched only
    /// when the tile's mesh changes. Null tiles are skipped.
    /// </summary>
    void SetColor(Tile tile, int updateIndex, int updateCount, Mode mode, ref int meshIndex, ref Color32[] colors) {
        if (tile == null) return;
        // Only need to fetch a new color array when the mesh is changed.
        if (tile.meshIndex != meshIndex) {
            meshIndex = tile.meshIndex;
            colors = colorArray[meshIndex];
        }
        Color32 color = GetColor(tile, updateIndex, updateCount, mode);
        color = DiscreteDampen(tile, color, mode);
        colors[tile.vertexIndex] = color;
        colors[tile.vertexIndex + 1] = color;
        colors[tile.vertexIndex + 2] = color;
    }

    /// <summary>
    /// Non-Normal modes return directly; Normal breaks out of the switch to the flag and tile-type
    /// checks below.
    /// </summary>
    Color32 GetColor(Tile tile, int tileIndex, int tileCount, Mode mode) {
        switch (mode) {
            case Mode.Normal:
                break;
            case Mode.Random:
                return Color.HSVToRGB(UnityEngine.Random.value, 1, 1);
            case Mode.Rainbow:
                // Hue is the tile's position within the run, so hues sweep once from red across
                // tileCount tiles.
                return Color.HSVToRGB(tileIndex / (float)tileCount, 1, 1);
            case Mode.Claims:
                return tile.isClaimed ? new Color32(0, 0, 255, 255) : new Color32(255, 255, 255, 255);
            case Mode.DistanceFromWater:
                {
                    // The square root stretches small values: a tile at a quarter of
                    // maxDistanceToSource gets t = 0.5. Color32.Lerp clamps t, so farther tiles
                    // stay fully blue.
                    float dist = Mathf.Sqrt(tile.DistanceFromWater / (float) Values.water.maxDistanceToSource);
                    return Color32.Lerp(
                        new Color32(255, 255, 255, 255),
                        new Color32(0, 0, 255, 255),
                        dist
                    );
                }
            case Mode.EnergyLevels:
                {
                    // Same square-root scale, measured against energyCap.min; energy at or above
                    // it shows full blue.
                    float energy = Mathf.Sqrt(tile.Energy / Values.water.energyCap.min);
                    return Color32.Lerp(
                        new Color32(255, 255, 255, 255),
                        new Color32(0, 0, 255, 255),
                        energy
                    );
                }
            case Mode.WaterDrainage:
                {
                    NewWater.EnergyModifierID lastDrainFactor = NewWater.EnergyModifierID.DrySeason;
                    // Drained tiles use the modifier blend; all others fall back to the Normal
                    // palette.
                    if (water.LastPeriodDrainedTiles.TryGetValue(tile, out lastDrainFactor)) {
                        return EnergyModifierColor(lastDrainFactor, tile);
                    }
                    else {
                        return GetColor(tile, tileIndex, tileCount, Mode.Normal);
                    }
                }
            default:
                Debug.LogError("Unimplemented color mode", this);
                return default(Color32);
        }

        // Water flags are checked before the tile type, so a river across any biome shows
        // riverColor; River wins over DryRiver, which wins over Lake.
        if (tile.HasFlagAll(Tile.Flag.River)) {
            return riverColor;
        }
        if (tile.HasFlagAll(Tile.Flag.DryRiver)) {
            return dryRiverColor;
        }
        if (tile.HasFlagAll(Tile.Flag.Lake)) {
            return lakeColor;
        }
        switch (tile.type) {
            case Tile.Type.Desert:
                return desertColor;
            case Tile.Type.Savannah:
                return savannahColor;
            case Tile.Type.DryJungle:
                return dryJungleColor;
            case Tile.Type.Jungle:
                return jungleColor;
            case Tile.Type.Farm:
            case Tile.Type.FarmExtra:
                return farmColor;
            case Tile.Type.MineFloor:
                return mineFloorColor;
            case Tile.Type.MineWall:
                return mineWallColor;
            case Tile.Type.Mountain:
            case Tile.Type.MountainEdge:
                {
                    SeasonValues season = SeasonManager.values;
                    float heightDif = tile.point.y - mountainSnowMin;
                    float range = mountainSnowMax - mountainSnowMin;
                    float snowFactor = 0;
                    // snowFactor is the height fraction times collected water over the full-snow
                    // threshold. With heights 10 to 30, a tile at 25 and water at half the
                    // threshold gets 0.75 × 0.5 = 0.375. Color.Lerp clamps, so values past 1 give
                    // plain snow, and the guard keeps a zero band from dividing by zero.
                    if (range != 0) {
                        snowFactor = heightDif / range * (water.CollectedWater / Values.water.waterThresholdForFullSnow);
                    }
                    return Color.Lerp(mountainColor, snowColor, snowFactor);
                }
            case Tile.Type.Coast:
            case Tile.Type.CoastSeaEdge:
                return coastColor;
            case Tile.Type.Volcanic:
                return volcanicColor;
            default:
                Debug.LogErrorFormat(this, "Unimplemented tile type ({0}) in Colors.GetColor", tile.type);
                return errorColor;
        }
    }

    /// <summary>
    /// Post-processes GetColor's output. Terraformed tiles become redEarthColor in every mode. In
    /// Normal mode, non-water land gets a banded blend toward the next wetter biome and darkens
    /// near volcanic ground, while coast and ocean fade toward nearby land. In WaterDrainage mode,
    /// drained tiles keep their color and the rest get Normal rules.
    /// </summary>
    Color32 DiscreteDampen(Tile tile, Color32 dryColour, Mode mode) {
        if (tile.terraformed) {
            return redEarthColor;
        }
        // Damping is disabled in other modes since it's usually not relevant, and sometimes actually impedes info.
        else if (mode == Mode.Normal && !tile.HasFlagAny((Tile.Flag.River | Tile.Flag.Lake | Tile.Flag.DryRiver)))
        {
            WaterValues water = Values.water;
            switch (tile.type) {
                case Tile.Type.Desert: {
                    float range = water.desertRangeMax;
                    // With desertBlend 0.4, energy at 0.7 of desertRangeMax gives (0.7 − 0.4) /
                    // 0.6 = 0.5 and step (int)(5 × 0.5) = 2, so the color moves 2/5 toward
                    // savannah. Below the blend point the factor is negative and Color32.Lerp
                    // clamps it to the plain color.
                    float factor = (tile.Energy / range - desertBlend) / (1 - desertBlend);
                    int step = (int)(discreteSteps * factor);
                    Color32 desertColor = Color32.Lerp(dryColour, savannahColor, (step / (float)discreteSteps));
                    if (isVolcanicNeighbour(tile)) {
                        // +1 so we don't nullify it
                        int layer = GetVolcanicEdgeLayer(tile) + 1;
                        float layerFrac = layer / (float)volcanicEdgeNeighbours.Length;
                        desertColor = Color32.Lerp(volcanicColor, desertColor, layerFrac);
                    }
                    return desertColor;
                }
                case Tile.Type.Savannah: {
                    float rangeMin = water.savannahRange.min;
                    float rangeMax = water.savannahRange.max;
                    // Same banding, with the factor taken over the savannah energy range and
                    // blending toward dry jungle.
                    float factor = ((tile.Energy - rangeMin) / (rangeMax - rangeMin) - savannahBlend) / (1 - savannahBlend);
                    int step = (int)(discreteSteps * factor);
                    Color savannahColour = Color32.Lerp(dryColour, dryJungleColor, (step / (float)discreteSteps));
                    if (isVolcanicNeighbour(tile)) {
                        int layer = GetVolcanicEdgeLayer(tile) + 1;
                        float layerFrac = layer / (float)volcanicEdgeNeighbours.Length;
                        savannahColour = Color32.Lerp(volcanicColor, (Color32)savannahColour, layerFrac);
                    }
                    return (Color32)savannahColour;
                }
                case Tile.Type.DryJungle: {
                    float rangeMin = water.dryJungleRange.min;
                    float rangeMax = water.dryJungleRange.max;
                    // Same banding over the dry jungle range, blending toward jungle.
                    float factor = ((tile.Energy - rangeMin) / (rangeMax - rangeMin) - dryJungleBlend) / (1 - dryJungleBlend);
                    int step = (int)(discreteSteps * factor);
                    Color32 dryJungleColour = Color32.Lerp(dryColour, jungleColor, (step / (float)discreteSteps));
                    if (isVolcanicNeighbour(tile)) {
                        int layer = GetVolcanicEdgeLayer(tile) + 1;
                        float layerFrac = layer / (float)volcanicEdgeNeighbours.Length;
                        dryJungleColour = Color32.Lerp(volcanicColor, dryJungleColour, layerFrac);
                    }
                    return dryJungleColour;
                }
                case Tile.Type.Jungle: {
                    // Jungle has no wetter biome to blend toward, so only the volcanic fade
                    // applies.
                    if (isVolcanicNeighbour(tile)) {
                        int layer = GetVolcanicEdgeLayer(tile) + 1;
                        float layerFrac = layer / (float)volcanicEdgeNeighbours.Length;
                        return Color32.Lerp(volcanicColor, jungleColor, layerFrac);
                    }
                    else {
                        // Don't check range.max, nor levels, since it won't matter
                        return dryColour;
                    }
                }
                case Tile.Type.Ocean:
                case Tile.Type.Coast:
                case Tile.Type.CoastSeaEdge: {
                    Tile closestLand = null;
                    float closestDist = float.MaxValue;
                    int searchRadius = coastBlendCheckRadius;
                    // Picks the nearest tile in the circle that is neither coast, below sea, river
                    // nor dry river.
                    foreach (Tile neighbour in island.FilledCircle(tile, searchRadius)) {
                        if (!(TileHelpers.IsCoastOrBelowSea(neighbour)
                           || neighbour.HasFlagAny(Tile.Flag.River | Tile.Flag.DryRiver))) {
                            float dist = TileHelpers.RealDistanceFloat(neighbour, tile);
                            if (dist < closestDist) {
                                closestLand = neighbour;
                                closestDist = dist;
                            }
                        }
                    }

                    if (closestLand != null) {
                        // factor falls from 1 beside land to 0 at radius times multiplier. For
                        // example, distance 3 with radius 3 and multiplier 2 gives 0.5, and
                        // sin(π/4) ≈ 0.71 of the land color; the sine keeps the tint strong near
                        // land.
                        float factor = 1 - (closestDist / (coastBlendCheckRadiusMultiplier * searchRadius));
                        // Land drained last period has its Normal color recomputed here; other
                        // land uses its Color().
                        Color32 closestColor = this.water.LastPeriodDrainedTiles.ContainsKey(closestLand)
                            ? DiscreteDampen(closestLand, GetColor(closestLand, 0, 0, Mode.Normal), Mode.Normal)
                            : closestLand.Color();

                        return Color32.Lerp(dryColour, closestColor, Mathf.Sin(0.5f * Mathf.PI * factor));
                    }

                    return dryColour;
                }
                default: {
                        break;
                    }
            }
        }
        else if (mode == Mode.WaterDrainage)
        {
            // Drained tiles already carry the modifier blend from GetColor, so they are returned
            // unchanged.
            if (water.LastPeriodDrainedTiles.ContainsKey(tile)) {
                return dryColour;
            }
            else {
                return DiscreteDampen(tile, dryColour, Mode.Normal);
            }
        }

        return dryColour;
    }

    #region Volcanic
    /// <summary>
    /// Copies up to six layers into the numbered members, each copy limited by both
    /// numVolcanicEdgeFades and the array length. Nothing is saved when the layers were never
    /// built.
    /// </summary>
    [ProtoBeforeSerializationAttribute]
    void OnSerialize() {
        if (volcanicEdgeNeighbours == null) {
            return;
        }
        if (numVolcanicEdgeFades > 0 && volcanicEdgeNeighbours.Length > 0) {
            volcanicLayer1 = volcanicEdgeNeighbours[0];
        }
        if (numVolcanicEdgeFades > 1 && volcanicEdgeNeighbours.Length > 1) {
            volcanicLayer2 = volcanicEdgeNeighbours[1];
        }
        if (numVolcanicEdgeFades > 2 && volcanicEdgeNeighbours.Length > 2) {
            volcanicLayer3 = volcanicEdgeNeighbours[2];
        }
        if (numVolcanicEdgeFades > 3 && volcanicEdgeNeighbours.Length > 3) {
            volcanicLayer4 = volcanicEdgeNeighbours[3];
        }
        if (numVolcanicEdgeFades > 4 && volcanicEdgeNeighbours.Length > 4) {
            volcanicLayer5 = volcanicEdgeNeighbours[4];
        }
        if (numVolcanicEdgeFades > 5 && volcanicEdgeNeighbours.Length > 5) {
            volcanicLayer6 = volcanicEdgeNeighbours[5];
        }
    }

    [ProtoAfterDeserialization]
    public void OnDeserialized() {
        // Rebuilds the array at the configured count, turning missing layers into empty sets so
        // lookups can call Contains. The fields are cleared afterwards so the sets live only in
        // the array.
        volcanicEdgeNeighbours = new HashSet<Tile>[numVolcanicEdgeFades];

        if (numVolcanicEdgeFades > 0) {
            volcanicEdgeNeighbours[0] = volcanicLayer1 != null ? volcanicLayer1 : new HashSet<Tile>();
        }
        if (numVolcanicEdgeFades > 1) {
            volcanicEdgeNeighbours[1] = volcanicLayer2 != null ? volcanicLayer2 : new HashSet<Tile>();
        }
        if (numVolcanicEdgeFades > 2) {
            volcanicEdgeNeighbours[2] = volcanicLayer3 != null ? volcanicLayer3 : new HashSet<Tile>();
        }
        if (numVolcanicEdgeFades > 3) {
            volcanicEdgeNeighbours[3] = volcanicLayer4 != null ? volcanicLayer4 : new HashSet<Tile>();
        }
        if (numVolcanicEdgeFades > 4) {
            volcanicEdgeNeighbours[4] = volcanicLayer5 != null ? volcanicLayer5 : new HashSet<Tile>();
        }
        if (numVolcanicEdgeFades > 5) {
            volcanicEdgeNeighbours[5] = volcanicLayer6 != null ? volcanicLayer6 : new HashSet<Tile>();
        }

        volcanicLayer1 = null;
        volcanicLayer2 = null;
        volcanicLayer3 = null;
        volcanicLayer4 = null;
        volcanicLayer5 = null;
        volcanicLayer6 = null;
    }

    /// <summary>
    /// Grows rings outward from volcanic tiles. Layer 0 gets every non-volcanic neighbour of a
    /// volcanic tile. Each later layer gets neighbours of the previous layer that are neither
    /// volcanic nor already in a layer, so every tile sits in at most one layer. This must run
    /// before DiscreteDampen can fade tiles near volcanoes.
    /// </summary>
    public void GetVolcanicTileNeighbours() {
        volcanicEdgeNeighbours = new HashSet<Tile>[numVolcanicEdgeFades];
        for (int k = 0; k < numVolcanicEdgeFades; k++)
        {
            volcanicEdgeNeighbours[k] = new HashSet<Tile>();
        }

        // Get all volcanic tiles
        var allTiles = new List<Tile>();
        var mapTiles = new List<Tile>();
        IslandGetters.GetMapTiles(island, mapTiles, Tile.Type.Volcanic);

        for (int tileLayerIndex = 0; tileLayerIndex < volcanicEdgeNeighbours.Length; tileLayerIndex++) {
            for (int i = 0; i < mapTiles.Count; i++)
            {
                IslandGetters.GetNeighbors(island, allTiles, mapTiles[i].x, mapTiles[i].y);
                for (int j = 0; j < allTiles.Count; j++)
                {
                    // Tiles already in any layer, including the one being filled, are skipped, so
                    // the rings never step back inward.
                    if (allTiles[j].type != Tile.Type.Volcanic && !isVolcanicNeighbour(allTiles[j]))
                    {
                        volcanicEdgeNeighbours[tileLayerIndex].Add(allTiles[j]);
                    }
                }
                allTiles.Clear();
            }

            // Repeat the check on the assumptions that the new neighbour tiles are volcanic
            mapTiles.Clear();
            // The new ring becomes the seed list for the next layer.
            foreach (var t in volcanicEdgeNeighbours[tileLayerIndex])
            {
                mapTiles.Add(t);
            }
        }

        // Clean up
        mapTiles.Clear();
    }

    /// <summary>
    /// Scans all layers in order; false when the tile is in none.
    /// </summary>
    bool isVolcanicNeighbour(Tile tile) {
        // There are some situations where this is called without the neighbours having been initialised, so simply return false.
        if (volcanicEdgeNeighbours == null) {
            return false;
        }
        for (int i = 0; i < volcanicEdgeNeighbours.Length; i++)
        {
            if (volcanicEdgeNeighbours[i].Contains(tile))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first layer that contains the tile. It returns 0 both for layer 0 and for tiles
    /// in no layer, so callers test isVolcanicNeighbour first.
    /// </summary>
    int GetVolcanicEdgeLayer(Tile tile)
    {
        // Due to how some places call GetVolcanicEdgeLayer without first checking isVolcanicNeighbour, this can be a thing.
        if (volcanicEdgeNeighbours == null) {
            return 0;
        }

        for (int i = 0; i < volcanicEdgeNeighbours.Length; i++)
        {
            if (volcanicEdgeNeighbours[i].Contains(tile))
            {
                return i;
            }
        }
        return 0;
    }
    #endregion

    bool initialized;

    /// <summary>
    /// Reads the buffered color, which may be newer than the mesh until UpdateMeshColor runs; the
    /// first vertex stands for all three.
    /// </summary>
    public Color32 TileColor(Tile tile) {
        return colorArray[tile.meshIndex][tile.vertexIndex];
    }
}
