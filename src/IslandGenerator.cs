/*
 * Builds a procedural island as tile data and render meshes. Generate marks land where Perlin
 * noise beats a threshold that rises with distance from the origin, traces the isles' outlines and
 * removes isles with short perimeters, then sorts each land cell into lowland, highland or
 * mountain by its breadth-first distance to the coast. Heights come from per-band distance maps,
 * an optional blur and sloping border rings added by ExtendBorders. Corner heights are then
 * averaged with neighbours, FillNeighbors records which sides hold land, and each cell becomes one
 * or two triangles whose mesh vertices are read back into world-space Tiles. All steps share
 * tileMatrix, a grid of TileInfo with null for empty cells, and they must run in Generate's order
 * because each one reads what earlier steps wrote.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Smooth.Pools;

[AddComponentMenu("Island/Generator/Island")]
public class IslandGenerator : IIslandGenerator
{
    /// <summary>
    /// Largest shift, in cells, that TweakDistanceMap may apply to the coast-distance map on each
    /// axis; Random.Range(-tweak, tweak + 1) draws an integer from -tweak to tweak inclusive, and 0
    /// leaves the map unshifted.
    /// </summary>
    [SerializeField] private int tweak;
    
    /// <summary>
    /// Grid coordinates are divided by this before sampling Perlin noise in PerlinShape, so a
    /// larger value stretches the noise and gives broader, smoother coastlines.
    /// </summary>
    [SerializeField] private float perlinScale = 10.0f;
    /// <summary>
    /// Number of sloping rings that ExtendBorders wraps around the land after heights are set.
    /// </summary>
    [SerializeField] private int edgeExtend = 2;
    /// <summary>
    /// Height the outermost border ring reaches, and the height used for any missing neighbour when
    /// corner heights are averaged.
    /// </summary>
    [SerializeField] private float edgeHeight = 0;
    /// <summary>
    /// Multiplies every land height after the band formula and random jitter, and before any blur.
    /// </summary>
    [SerializeField] private float heightScale = 1.0f;
    /// <summary>
    /// When set, land heights are Gaussian-blurred before the border rings are added.
    /// </summary>
    [SerializeField] private bool blurHeight = false;
    /// <summary>
    /// Outlines with fewer points than this mark isles that are removed from the grid.
    /// </summary>
    [SerializeField] private int minPerimeter = 10;

    /// <summary>
    /// Randomize is called on each MinMaxFloat below at the start of every Generate. Base is a
    /// band's height at distance 0 and Scale its rise per step of distance, with the result clamped
    /// to the next band's Base. Random adds up to that much uniform jitter.
    /// </summary>
    [Header("Lowland")]
    [SerializeField] private MinMaxFloat lowlandBase = new MinMaxFloat(1.0f, 1.0f);
    [SerializeField] private MinMaxFloat lowlandScale = new MinMaxFloat(10.0f, 10.0f);
    [SerializeField] private float lowlandRandom = 1.0f;
    /// <summary>
    /// Thresholds are fractions of the largest coast distance: a land cell whose normalised
    /// distance reaches highlandThreshold becomes highland, and one reaching mountainThreshold
    /// becomes mountain, which is tested first.
    /// </summary>
    [Header("Highland")]
    [SerializeField] private MinMaxFloat highlandThreshold = new MinMaxFloat(0.4f, 0.4f);
    [SerializeField] private MinMaxFloat highlandBase = new MinMaxFloat(2.0f, 2.0f);
    [SerializeField] private MinMaxFloat highlandScale = new MinMaxFloat(20.0f, 20.0f);
    [SerializeField] private float highlandRandom = 1.0f;
    [Header("Mountain")]
    [SerializeField] private MinMaxFloat mountainThreshold = new MinMaxFloat(0.8f, 0.8f);
    [SerializeField] private MinMaxFloat mountainBase = new MinMaxFloat(3.0f, 3.0f);
    [SerializeField] private MinMaxFloat mountainScale = new MinMaxFloat(30.0f, 30.0f);
    /// <summary>
    /// Mountains rise at most this far above mountainBase before jitter, and the jitter is scaled
    /// by the cell's mountain distance divided by 5.
    /// </summary>
    [SerializeField] private MinMaxFloat mountainCap = new MinMaxFloat(5.0f, 5.0f);
    [SerializeField] private float mountainRandom = 1.0f;

    /// <summary>
    /// Returns the tiles both as a flat list and as a grid with two columns per cell. Every mesh
    /// built is appended to meshes, and mainLandIndex reports the isle with the longest outline, or
    /// -1 when no outline is found. islandSize is the side length of the square cell grid.
    /// </summary>
    public override void Generate(out List<Tile> tilesResult, out List2D<Tile> tiles2DResult, List<Mesh> meshes, out int mainLandIndex, int islandSize)
    {
        // Half the grid side, passed to GetPoint with every cell index to place that cell.
        float size = islandSize / 2.0f;

        // Must run before any MinMaxFloat is read below, so the thresholds and bases stay fixed
        // for the whole run.
        RandomizeMinMaxes();

        // A random offset into the noise field gives a different coast on each call; both
        // components lie between 0 and 10000.
        Vector2 perlinShapeOffset = new Vector2(UnityEngine.Random.value * 10000, UnityEngine.Random.value * 10000);

        // центр массива это (0, 0)
        List2D<TileInfo> tileMatrix = new List2D<TileInfo>(islandSize, islandSize, null);
        // Boolean mirror of tileMatrix for MarchingSquares, indexed row-major as y * islandSize +
        // x.
        bool[] islandMap = Memory.NewArray<bool>(tileMatrix.Count);

        // заполнение массива с учётом некоторых параметров
        for (int y = 0; y < islandSize; ++y)
        {
            for (int x = 0; x < islandSize; ++x)
            {
                // point.y is replaced later by the height pass, once distances are known.
                Vector3 point = GetPoint(size, x, y, 0, 1.0f);

                // Cells that fail the noise test stay null and count as water from here on.
                if (PerlinShape(point, perlinShapeOffset, perlinScale, islandSize))
                {
                    TileInfo tileInfo = new TileInfo();
                    tileInfo.point = point;
                    tileInfo.neighbors = Side.None;
                    tileInfo.height = Tile.Height.Lowland;
                    tileMatrix[x, y] = tileInfo;
                    islandMap[y * islandSize + x] = true;
                }
            }
        }

        // поиск границ островов (кругов тайтлов) и выделение границ с массива
        // важно чтобы они были отсортированы по размеру в порядке убывания
        List<List<Point>> edges = MarchingSquares.FindEdges(islandMap, islandSize, islandSize);
        // Longest outline first. Kept isles therefore come before every removed one, and index 0
        // is the biggest isle.
        edges.Sort((a, b) => b.Count.CompareTo(a.Count));
        int isleCount = edges.Count;
        // Holds outlines shorter than minPerimeter; cells inside them are cleared below.
        // List.Contains compares these lists by reference.
        List<List<Point>> unusedIsles = Memory.New<List<List<Point>>>();

        // поиск малых островов
        for (int i = 0; i < isleCount; ++i)
        {
            List<Point> isleEdge = edges[i];

            if (isleEdge.Count < minPerimeter)
                unusedIsles.Add(isleEdge);
        }

        // создание карт (true - существует квадрат, false - нету) для определения принадлежности координат к изолированному острову
        bool[][] isleInsideMaps = Memory.NewArray< bool[] >(isleCount);

        // Builds one row-major inside map per outline with GenerateInsideMap. The cost grows with
        // cell count times outline length for every isle.
        for (int i = 0; i < isleCount; ++i)
        {
            List<Point> edge = edges[i];
            bool[] insideMap = GenerateInsideMap(edge, islandSize);
            isleInsideMaps[i] = insideMap;
        }

        // определение принадлежности квадратов земли к изолированному острову
        for (int y = 0; y < islandSize; ++y)
        {
            for (int x = 0; x < islandSize; ++x)
            {
                // Isles are tried from largest to smallest, and the first kept isle that covers a
                // cell claims it, so where outlines nest the larger isle wins. Cells that no
                // outline covers keep isleIndex -1.
                for (int i = 0; i < isleCount; ++i)
                {
                    bool[] insideMap = isleInsideMaps[i];

                    if (insideMap[y * islandSize + x])
                    {
                        List<Point> isleEdge = edges[i];
                        bool isNullTile = tileMatrix[x, y] == null;
                        bool isUnusedIsle = unusedIsles.Contains(isleEdge);

                        // если этот тайтл используется другим, но больше этот остров не используется нужно сделать тайтл пустым
                        if (isUnusedIsle)
                        {
                            // The loop does not break here, but because of the sort every later
                            // isle is also a removed one, so the cell stays empty.
                            tileMatrix[x, y] = null;
                        }
                        // если тайтл пустой, а этот остров используется, нужно создать тайтл - такой ход был сделан для устранения таких проблем
                        // как травяные квадраты на морском дне (земли). Это вполне может сказаться на производительности при сильном просчёте
                        else
                        {
                            // Creates land for empty cells that lie inside a kept outline, such as
                            // holes the noise left in an isle, so they join that isle.
                            if (isNullTile && !isUnusedIsle)
                            {
                                Vector3 point = GetPoint(size, x, y, 0, 1);
                                TileInfo tileInfo = new TileInfo();
                                tileInfo.point = point;
                                tileInfo.neighbors = Side.None;
                                tileInfo.height = Tile.Height.Lowland;
                                tileMatrix[x, y] = tileInfo;
                            }

                            // isleIndex is the isle's position in the sorted edges list, the same
                            // numbering mainLandIndex uses.
                            tileMatrix[x, y].isleIndex = i;

                            // тайтл используется одним островом
                            break;
                        }
                    }
                }
            }
        }

        // поиск главного острова и его индекса
        int maxNavigation = 0;
        // Stays -1 only when no outline has a point. Because edges is sorted, any winner is index
        // 0, and ties keep the earlier entry.
        mainLandIndex = -1;

        for (int i = 0; i < isleCount; ++i)
        {
            List<Point> isleEdge = edges[i];
            int navigation = isleEdge.Count;

            if (navigation > maxNavigation)
            {
                maxNavigation = navigation;
                mainLandIndex = i;
            }
        }

        // дистанции до ближайшей воды
        int[] distanceMap = GenerateDistanceMap(tileMatrix, Tile.Height.Lowland);

        // произволдим некоторую перестановку карты дистанций с некоторым сдвигом
        distanceMap = TweakDistanceMap(distanceMap, islandSize, UnityEngine.Random.Range(-tweak, tweak + 1), UnityEngine.Random.Range(-tweak, tweak + 1));



        // инициализция дополнительных параметров земель для более гибкой их генерации (если можно так это назвать)
        int maxDistance = 0;

        // distanceMap gives each tile its step count to the nearest coast tile, meaning one with
        // an empty or off-grid orthogonal neighbour; every tile is still Lowland, so the target
        // test passes for any neighbour. The map has then been shifted by up to tweak cells, and
        // off-grid sources read 0. If no entry is positive, maxDistance stays 0, 0f / 0f is NaN,
        // every comparison with NaN is false, and all tiles become Lowland.
        for (int i = 0, c = distanceMap.Length; i < c; ++i)
        {
            int dist = distanceMap[i];

            if (dist > maxDistance)
            {
                maxDistance = dist;
            }
        }

        for (int y = 0; y < islandSize; ++y)
        {
            for (int x = 0; x < islandSize; ++x)
            {
                TileInfo tileInfo = tileMatrix[x, y];

                if (tileInfo == null)
                {
                    continue;
                }
                
                // Normalised to the farthest distance. Example with the defaults 0.4 and 0.8 and
                // maxDistance 10: distance 8 gives 0.8, a mountain; 5 gives 0.5, highland; 3 gives
                // 0.3, lowland.
                float distance = (float)distanceMap[y * islandSize + x] / (float)maxDistance;

                if (distance >= mountainThreshold)
                {
                    tileInfo.height = Tile.Height.Mountain;
                }
                else if (distance >= highlandThreshold)
                {
                    tileInfo.height = Tile.Height.Highland;
                }
                else
                {
                    tileInfo.height = Tile.Height.Lowland;
                }
            }
        }

        // расстояние до горных
        int[] distanceMapHighland = GenerateDistanceMap(tileMatrix, Tile.Height.Highland);

        // расстояние до гор
        int[] distanceMapMountain = GenerateDistanceMap(tileMatrix, Tile.Height.Mountain);

        // Allocated only when blurring, so heights is non-null exactly when blurHeight is true.
        float[] heights = null;

        if (blurHeight)
        {
            heights = Memory.NewArray<float>(islandSize * islandSize);
        }

        // высчитывание высоты земель
        for (int y = 0; y < islandSize; ++y)
        {
            for (int x = 0; x < islandSize; ++x)
            {
                TileInfo tileInfo = tileMatrix[x, y];

                if (tileInfo == null)
                {
                    continue;
                }

                float min = 0;
                float max = 0;
                float mult = 0;
                float random = 0;
                int[] distMap = null;

                // The Highland and Mountain maps count steps from the edge of the region whose
                // tiles compare at or above that band. Each band starts at its own base, grows
                // with its own map and is capped at the next band's base; mountains have no top
                // clamp here and are capped below instead.
                switch (tileInfo.height)
                {
                    case Tile.Height.Lowland:
                        min = lowlandBase;
                        max = highlandBase;
                        mult = lowlandScale;
                        random = lowlandRandom;
                        distMap = distanceMap;
                        break;
                    case Tile.Height.Highland:
                        min = highlandBase;
                        max = mountainBase;
                        mult = highlandScale;
                        random = highlandRandom;
                        distMap = distanceMapHighland;
                        break;
                    case Tile.Height.Mountain:
                        min = mountainBase;
                        max = float.PositiveInfinity;
                        mult = mountainScale;
                        random = mountainRandom;
                        distMap = distanceMapMountain;
                        break;
                }

                float dist = distMap[y * islandSize + x];
                // Clamping from negative infinity caps only the top. Example with the default
                // lowland values (base 1, scale 10, limit 2): distance 0 gives 1, and distance 1
                // gives 11, clamped to 2.
                tileInfo.point.y = Mathf.Clamp(min + dist * mult, float.NegativeInfinity, max);

                if (tileInfo.height == Tile.Height.Mountain)
                {
                    // Example with the defaults base 3, scale 30, cap 5 and random 1: distance 0
                    // gives exactly 3, because the jitter is multiplied by 0 / 5; distance 2 gives
                    // 63, capped to 8, plus up to 0.4.
                    tileInfo.point.y = Mathf.Min(tileInfo.point.y, min + mountainCap) + UnityEngine.Random.value * random * (dist / 5);
                }
                else
                {
                    // Lowland and highland jitter is uniform between 0 and the band's Random
                    // setting.
                    tileInfo.point.y += UnityEngine.Random.value * random;
                }

                tileInfo.point.y *= heightScale;

                // это для дальнейшего сглаживания, ибо это будет уже после добавления граничных земель и без этого
                // св-ва чудят
                if (blurHeight)
                {
                    // Recorded before ExtendBorders adds ring tiles, so ring heights never enter
                    // the blur.
                    heights[y * islandSize + x] = tileInfo.point.y;
                }
            }
        }

        // ОПЦИАНАЛЬНО: сгладить, ибо для низких и высоких островов бывают проблемы со слишком контрастным переходом
        if (blurHeight)
        {
            // The blurred values are read back from the same heights array, and only cells that
            // hold a tile take them.
            GaussianBlur.Execute(heights, islandSize, islandSize);

            for (int i = islandSize * islandSize - 1; i >= 0; --i)
            {
                TileInfo tileInfo = tileMatrix[i];

                if (tileInfo != null)
                {
                    tileInfo.point.y = heights[i];
                }
            }
        }

        // добавление граничных земель
        ExtendBorders(tileMatrix, edgeHeight, edgeExtend);
        
        // переводим поинты земель в высоты вершин
        for (int y = 0; y < islandSize; ++y)
        {
            for (int x = 0; x < islandSize; ++x)
            {
                TileInfo tileInfo = tileMatrix[x, y];

                if (tileInfo == null)
                {
                    continue;
                }

                // Each corner height averages the four cells that share that corner, so two
                // adjacent tiles compute the same value at a shared corner and the surface has no
                // seams. A missing or off-grid cell counts as edgeHeight.
                float leftUpPoint = edgeHeight;
                float rightUpPoint = edgeHeight;
                float leftDownPoint = edgeHeight;
                float rightDownPoint = edgeHeight;
                float upPoint = edgeHeight;
                float downPoint = edgeHeight;
                float leftPoint = edgeHeight;
                float rightPoint = edgeHeight;

                TileInfo neighborTileInfo = null;

                if (IsNotNull(tileMatrix, x - 1, y, out neighborTileInfo))
                {
                    leftPoint = neighborTileInfo.point.y;
                }

                if (IsNotNull(tileMatrix, x + 1, y, out neighborTileInfo))
                {
                    rightPoint = neighborTileInfo.point.y;
                }

                if (IsNotNull(tileMatrix, x, y + 1, out neighborTileInfo))
                {
                    upPoint = neighborTileInfo.point.y;
                }

                if (IsNotNull(tileMatrix, x, y - 1, out neighborTileInfo))
                {
                    downPoint = neighborTileInfo.point.y;
                }

                if (IsNotNull(tileMatrix, x - 1, y + 1, out neighborTileInfo))
                {
                    leftUpPoint = neighborTileInfo.point.y;
                }

                if (IsNotNull(tileMatrix, x - 1, y - 1, out neighborTileInfo))
                {
                    leftDownPoint = neighborTileInfo.point.y;
                }

                if (IsNotNull(tileMatrix, x + 1, y + 1, out neighborTileInfo))
                {
                    rightUpPoint = neighborTileInfo.point.y;
                }

                if (IsNotNull(tileMatrix, x + 1, y - 1, out neighborTileInfo))
                {
                    rightDownPoint = neighborTileInfo.point.y;
                }

                // Example: self 4, left 2, up 6 and left-up 0 give a left-up corner of 3. Up means
                // y + 1, which is +z in the mesh.
                tileInfo.leftUpHeight = MidHeight(tileInfo.point.y, leftPoint, upPoint, leftUpPoint);
                tileInfo.rightUpHeight = MidHeight(tileInfo.point.y, rightPoint, upPoint, rightUpPoint);
                tileInfo.leftDownHeight = MidHeight(tileInfo.point.y, leftPoint, downPoint, leftDownPoint);
                tileInfo.rightDownHeight = MidHeight(tileInfo.point.y, rightPoint, downPoint, rightDownPoint);
            }
        }

        // Runs again after ExtendBorders so ring tiles get their flags too. Flags are only ORed
        // in, and the grid only gains tiles after the isle pass.
        FillNeighbors(tileMatrix);

        // Meshes are filled in order and numbered from 0; each Tile stores the meshIndex it was
        // placed in.
        int meshIndex = 0;
        Mesh tileMesh = BeginMesh(meshIndex);
        meshes.Add(tileMesh);

        // Up to six vertices per cell; every list can grow beyond this starting capacity.
        int capacity = islandSize * islandSize * 6;
        List<Tile> resultsList = new List<Tile>(capacity);
        // Two columns per cell: column x * 2 holds the cell's first triangle slot and x * 2 + 1
        // its second.
        List2D<Tile> results2d = new List2D<Tile>(islandSize * 2, islandSize);

        List<Vector3> vertices = new List<Vector3>(capacity);
        List<int> trngls = new List<int>(capacity * 2);
        List<Vector2> uvs = new List<Vector2>(capacity);

        IslandValues values = Values.island;
        // Reused for every cell: slots 0 and 1 hold the one or two Tiles that cell produces, or
        // null.
        Tile[] tilesToAdd = Memory.NewArray<Tile>(2);
        // Half the world spacing between cell centres, the offset from a centre to the cell's
        // edges.
        float halfDist = tileDistance / 2.0f;

        for (int y = 0; y < islandSize; ++y)
        {
            for (int x = 0; x < islandSize; ++x)
            {
                TileInfo tileInfo = tileMatrix[x, y];
                
                if (tileInfo == null)
                {
                    continue;
                }

                // A new mesh starts before a cell's six vertices could pass VERTEX_CAP, so no
                // cell's triangles span two meshes and vertex indices restart at 0 in each mesh.
                if (vertices.Count + 6 > VERTEX_CAP)
                {
                    EndMesh(tileMesh, vertices.ToArray(), trngls.ToArray(), uvs.ToArray());
                    CreateMeshObject(meshIndex, tileMesh);

                    ++meshIndex;
                    tileMesh = BeginMesh(meshIndex);
                    meshes.Add(tileMesh);
                    vertices.Clear();
                    trngls.Clear();
                    uvs.Clear();
                }


                Side neighbours = tileInfo.neighbors;
                // Triangle indices are relative to the current mesh's vertex list.
                int index = vertices.Count;

                // Grid x and z are scaled by tileDistance into world spacing; the height is kept
                // as computed.
                Vector3 point = new Vector3(tileInfo.point.x * tileDistance, tileInfo.point.y, tileInfo.point.z * tileDistance);
                float leftUp = tileInfo.leftUpHeight;
                float rightUp = tileInfo.rightUpHeight;
                float leftDown = tileInfo.leftDownHeight;
                float rightDown = tileInfo.rightDownHeight;

                // The first triangle always uses this cell's vertices 0 to 2; the full-square case
                // adds a second triangle on 3 to 5.
                trngls.Add(index);
                trngls.Add(index + 1);
                trngls.Add(index + 2);

                tilesToAdd[0] = tilesToAdd[1] = null;

                // UVs map x and z linearly onto 0 to 1 across the whole island. Example with
                // values.islandSize 100 and tileDistance 2: halfDist is 1, the width 200 and the
                // offset 100, so x = -100 gives 0, x = 0 gives 0.5 and x = 100 gives 1.
                Action<Vector3> addVertexAction = (vert) =>
                {
                    float befWidth = values.islandSize * (halfDist + halfDist);

                    vertices.Add(vert);

                    float befRealDist = values.islandSize * halfDist;

                    uvs.Add(new Vector2((vert.x + befRealDist) / befWidth, (vert.z + befRealDist) / befWidth));
                };

                // Branch order matters. Any three or four sides include an opposite pair, and a
                // lone tile has None, so all of these take a full square of two triangles. Two
                // adjacent sides then give the half-square toward that corner, and a single side
                // gives a triangle pointing away from that neighbour. Every combination of the
                // four flags meets one branch before the else.
                if (HasSide(neighbours, Side.Left | Side.Right) || HasSide(neighbours, Side.Up | Side.Down) || neighbours == Side.None)
                {
                    // The two triangles are left-up, right-up, left-down and right-up, right-down,
                    // left-down, and each becomes its own Tile, in slot 0 and slot 1.
                    addVertexAction(new Vector3(point.x - halfDist, leftUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x - halfDist, leftDown, point.z - halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightDown, point.z - halfDist));
                    addVertexAction(new Vector3(point.x - halfDist, leftDown, point.z - halfDist));

                    trngls.Add(index + 3);
                    trngls.Add(index + 4);
                    trngls.Add(index + 5);

                    tilesToAdd[0] = new Tile()
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                    tilesToAdd[1] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index + 3,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else if (HasSide(neighbours, Side.Right | Side.Down))
                {
                    // Neighbours to the right and below: the lower-right half (right-up,
                    // right-down, left-down) goes in slot 1.
                    addVertexAction(new Vector3(point.x + halfDist, rightUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightDown, point.z - halfDist));
                    addVertexAction(new Vector3(point.x - halfDist, leftDown, point.z - halfDist));

                    tilesToAdd[1] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else if (HasSide(neighbours, Side.Left | Side.Down))
                {
                    // Neighbours to the left and below: the lower-left half, using the left-up
                    // corner, goes in slot 0.
                    addVertexAction(new Vector3(point.x - halfDist, leftUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightDown, point.z - halfDist));
                    addVertexAction(new Vector3(point.x - halfDist, leftDown, point.z - halfDist));

                    tilesToAdd[0] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else if (HasSide(neighbours, Side.Left | Side.Up))
                {
                    // Neighbours to the left and above: the upper-left half goes in slot 0.
                    addVertexAction(new Vector3(point.x - halfDist, leftUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x - halfDist, leftDown, point.z - halfDist));

                    tilesToAdd[0] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else if (HasSide(neighbours, Side.Right | Side.Up))
                {
                    // Neighbours to the right and above: the upper-right half goes in slot 1.
                    addVertexAction(new Vector3(point.x - halfDist, leftUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightDown, point.z - halfDist));

                    tilesToAdd[1] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else if (HasSide(neighbours, Side.Down))
                {
                    // Only below: the apex sits at the midpoint of the top edge with the left-up
                    // height, above the bottom edge; slot 1.
                    addVertexAction(new Vector3(point.x, leftUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightDown, point.z - halfDist));
                    addVertexAction(new Vector3(point.x - halfDist, leftDown, point.z - halfDist));

                    tilesToAdd[1] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else if (HasSide(neighbours, Side.Left))
                {
                    // Only left: the apex sits at the midpoint of the right edge with the
                    // right-down height; slot 0.
                    addVertexAction(new Vector3(point.x - halfDist, leftUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightDown, point.z));
                    addVertexAction(new Vector3(point.x - halfDist, leftDown, point.z - halfDist));

                    tilesToAdd[0] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else if (HasSide(neighbours, Side.Up))
                {
                    // Only above: the apex sits at the midpoint of the bottom edge with the
                    // left-down height; slot 0.
                    addVertexAction(new Vector3(point.x - halfDist, leftUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x, leftDown, point.z - halfDist));

                    tilesToAdd[0] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else if (HasSide(neighbours, Side.Right))
                {
                    // Only right: the apex sits at the midpoint of the left edge with the left-up
                    // height; slot 1.
                    addVertexAction(new Vector3(point.x + halfDist, rightUp, point.z + halfDist));
                    addVertexAction(new Vector3(point.x + halfDist, rightDown, point.z - halfDist));
                    addVertexAction(new Vector3(point.x - halfDist, leftUp, point.z));

                    tilesToAdd[1] = new Tile
                    {
                        meshIndex = meshIndex,
                        vertexIndex = index,
                        height = tileInfo.height,
                        isleIndex = tileInfo.isleIndex
                    };
                }
                else
                {
                    // чёто получается не так
                    Debug.LogError("IslandGenerator: This should never happen");
                }

                #region Adding Tiles
                Tile tile;

                // Slot 0 goes to column x * 2 and slot 1 to x * 2 + 1 in row y. The list receives
                // tiles in cell scan order, slot 0 before slot 1.
                if ((tile = tilesToAdd[0]) != null)
                {
                    tile.x = x * 2;
                    tile.y = y;
                    results2d[tile.x, tile.y] = tile;
                    resultsList.Add(tile);
                }

                if ((tile = tilesToAdd[1]) != null)
                {
                    tile.x = x * 2 + 1;
                    tile.y = y;
                    results2d[tile.x, tile.y] = tile;
                    resultsList.Add(tile);
                }
                #endregion
            }
        }

        // Closes the last mesh, which the cap check inside the loop never reaches.
        EndMesh(tileMesh, vertices.ToArray(), trngls.ToArray(), uvs.ToArray());
        CreateMeshObject(meshIndex, tileMesh);
        resultsList.TrimExcess();
        // конец отображенсия островов

        // тут оптимизация начнётся
        meshIndex = -1;
        // meshIndex starts at -1 so the first tile always loads its mesh's vertices. Tiles were
        // created mesh by mesh, so each array is fetched once. meshIndex indexes meshes directly,
        // which matches the Add order above only when meshes arrives empty.
        Vector3[] cached = null;

        for (int i = 0, c = resultsList.Count; i < c; ++i)
        {
            Tile tile = resultsList[i];

            if (tile.meshIndex != meshIndex)
            {
                meshIndex = tile.meshIndex;
                cached = meshes[meshIndex].vertices;
            }

            tile.index = i;
            // Corners are turned into world space through parent's transform. For a full square's
            // second Tile, vertexIndex is index + 3, so its corners are vertices 3 to 5.
            tile.a = parent.TransformPoint(cached[tile.vertexIndex]);
            tile.b = parent.TransformPoint(cached[tile.vertexIndex + 1]);
            tile.c = parent.TransformPoint(cached[tile.vertexIndex + 2]);
            // Example: corners (0,0,0), (3,0,0) and (0,3,3) give a centre of (1,1,1).
            tile.point = (tile.a + tile.b + tile.c) / 3.0f; // центр тройки то бишь тайтла

            // Only the band decides the type here: mountains get Mountain, and everything else,
            // ring tiles included, gets Desert.
            if (tile.height == Tile.Height.Mountain)
            {
                tile.SetType(Tile.Type.Mountain);
            }
            else
            {
                tile.SetType(Tile.Type.Desert);
            }
        }

        tilesResult = resultsList;
        tiles2DResult = results2d;
    }

    /// <summary>
    /// Calls Randomize on each of the nine MinMaxFloat settings; the plain float Random fields keep
    /// their set values.
    /// </summary>
    void RandomizeMinMaxes()
    {
        lowlandBase.Randomize();
        lowlandScale.Randomize();
        highlandThreshold.Randomize();
        highlandBase.Randomize();
        highlandScale.Randomize();
        mountainThreshold.Randomize();
        mountainBase.Randomize();
        mountainScale.Randomize();
        mountainCap.Randomize();
    }

    /// <summary>
    /// The noise must beat a threshold that grows linearly with the point's distance from the
    /// origin: 0 at the origin and 1 at islandSize / 2, so land thins out toward the edge. Example
    /// with islandSize 64: a point 16 away needs noise above 0.5.
    /// </summary>
    static bool PerlinShape(Vector3 point, Vector2 perlinShapeOffset, float perlinScale, float islandSize)
    {
        float value = Mathf.PerlinNoise(perlinShapeOffset.x + point.x / perlinScale, perlinShapeOffset.y + point.z / perlinScale);
        return value > (point.magnitude * 2) / islandSize;
    }

    /// <summary>
    /// True only when every bit of mask is set. Example: Left | Up | Down tested against Up | Down
    /// is true, and against Left | Right is false.
    /// </summary>
    static bool HasSide(Side side, Side mask)
    {
        return (side & mask) == mask;
    }

    /// <summary>
    /// Plain mean of the four cells that meet at one corner.
    /// </summary>
    static float MidHeight(float self, float horizontal, float vertical, float corner)
    {
        return (self + horizontal + vertical + corner) / 4.0f;
    }

    /// <summary>
    /// Off-grid cells count as empty.
    /// </summary>
    static bool IsNotNull(List2D<TileInfo> tileMatrix, int x, int y)
    {
        return tileMatrix.IsInBounds(x, y) && tileMatrix[x, y] != null;
    }

    /// <summary>
    /// Off-grid cells count as empty, and tile then comes back null.
    /// </summary>
    static bool IsNotNull(List2D<TileInfo> tileMatrix, int x, int y, out TileInfo tile)
    {
        if (tileMatrix.IsInBounds(x, y))
        {
            tile = tileMatrix[x, y];
            return tile != null;
        }
        else
        {
            tile = null;
            return false;
        }
    }

    /// <summary>
    /// Off-grid cells count as empty here too.
    /// </summary>
    static bool IsNull(List2D<TileInfo> tileMatrix, int x, int y)
    {
        return (!tileMatrix.IsInBounds(x, y)) || tileMatrix[x, y] == null;
    }

    /// <summary>
    /// True only for empty cells inside the grid, which keeps ExtendBorders from placing tiles off
    /// the grid.
    /// </summary>
    static bool IsNullInBounds(List2D<TileInfo> tileMatrix, int x, int y)
    {
        return tileMatrix.IsInBounds(x, y) && tileMatrix[x, y] == null;
    }

    /// <summary>
    /// Sets Left, Right, Up and Down where the orthogonal neighbour holds a tile, with Up at y + 1
    /// and Down at y - 1. Left comes from a running flag for the previous cell in the row, reset at
    /// empty cells and at each row start. Flags are ORed into the existing value.
    /// </summary>
    static void FillNeighbors(List2D<TileInfo> tileMatrix)
    {
        for (int point = 0, height = tileMatrix.Height; point < height; ++point)
        {
            bool hasTileLeft = false;

            for (int p = 0, width = tileMatrix.Width; p < width; ++p)
            {
                TileInfo tileInfo = tileMatrix[p, point];

                if (tileInfo == null)
                {
                    hasTileLeft = false;
                    continue;
                }

                bool hasUp = IsNotNull(tileMatrix, p, point + 1);
                bool hasDown = IsNotNull(tileMatrix, p, point - 1);
                bool hasRight = IsNotNull(tileMatrix, p + 1, point);

                if (hasTileLeft)
                {
                    tileInfo.neighbors |= Side.Left;
                }

                if (hasRight)
                {
                    tileInfo.neighbors |= Side.Right;
                }

                if (hasUp)
                {
                    tileInfo.neighbors |= Side.Up;
                }

                if (hasDown)
                {
                    tileInfo.neighbors |= Side.Down;
                }

                hasTileLeft = true;
            }
        }
    }

    /// <summary>
    /// Multi-source breadth-first search over existing tiles. A tile is a seed at 0 unless all four
    /// orthogonal neighbours exist and compare at or above target; every other tile starts at
    /// int.MaxValue and takes its step count to the nearest seed, moving through all eight
    /// neighbours. Example: a solid 5×5 block gives 0 on its outer ring, 1 on the next ring and 2
    /// at the centre. Cells without a tile are never written.
    /// </summary>
    static int[] GenerateDistanceMap(List2D<TileInfo> tileMatrix, Tile.Height target)
    {
        // Width is used for both axes, so the grid must be square.
        int size = tileMatrix.Width;
        int[] distanceMap = Memory.NewArray<int>(size * size);
        // Borrowed from the pool and returned before the method ends.
        Queue<int> queue = QueuePool<int>.Instance.Borrow();

        for (int y = 0; y < size; ++y)
        {
            for (int x = 0; x < size; ++x)
            {
                TileInfo tileInfo = tileMatrix[x, y];

                if (tileInfo == null)
                {
                    continue;
                }

                TileInfo neighborTileInfo = null;

                bool hasLeft = IsNotNull(tileMatrix, x - 1, y, out neighborTileInfo) && (neighborTileInfo.height >= target);
                bool hasRight = IsNotNull(tileMatrix, x + 1, y, out neighborTileInfo) && (neighborTileInfo.height >= target);
                bool hasUp = IsNotNull(tileMatrix, x, y + 1, out neighborTileInfo) && (neighborTileInfo.height >= target);
                bool hasDown = IsNotNull(tileMatrix, x, y - 1, out neighborTileInfo) && (neighborTileInfo.height >= target);

                bool inside = hasLeft && hasRight && hasUp && hasDown;
                int index = y * size + x;

                if (!inside)
                {
                    distanceMap[index] = 0;
                    queue.Enqueue(index);
                }
                else
                {
                    distanceMap[index] = int.MaxValue;
                }
            }
        }

        while (queue.Count > 0)
        {
            int index = queue.Dequeue();

            int x = index % size;
            int y = index / size;

            for (int dy = -1; dy <= 1; ++dy)
            {
                for (int dx = -1; dx <= 1; ++dx)
                {
                    if (dx == 0 && dy == 0)
                    {
                        continue;
                    }

                    int newX = x + dx;
                    int newY = y + dy;

                    if (newX < 0 || newX >= size || newY < 0 || newY >= size ||
                        tileMatrix[newX, newY] == null)
                    {
                        continue;
                    }

                    int index2 = newY * size + newX;
                    int dist = distanceMap[index] + 1;

                    // Every step costs 1 and the seeds enter the queue first, so the first value a
                    // cell receives is already its smallest, and each cell is queued at most once
                    // after seeding.
                    if (dist < distanceMap[index2])
                    {
                        distanceMap[index2] = dist;
                        queue.Enqueue(index2);
                    }
                }
            }
        }

        QueuePool<int>.Instance.Release(queue);

        return distanceMap;
    }

    /// <summary>
    /// Each cell takes the value found dx columns and dy rows away, and cells whose source is off
    /// the grid get 0. Example with dx = 1: cell (3, 4) takes the value of (4, 4). With no shift,
    /// the input array itself is returned.
    /// </summary>
    int[] TweakDistanceMap(int[] map, int islandSize, int dx, int dy)
    {
        if (dx == 0 && dy == 0)
        {
            return map;
        }
        
        int[] newMap = Memory.NewArray<int>(map.Length);

        for (int y = 0; y < islandSize; ++y)
        {
            for (int x = 0; x < islandSize; ++x)
            {
                int index = y * islandSize + x;
                int newX = x + dx;
                int newY = y + dy;

                if (newX >= 0 && newX < islandSize && newY >= 0 && newY < islandSize)
                {
                    int newIndex = newY * islandSize + newX;
                    newMap[index] = map[newIndex];
                }
                else
                {
                    newMap[index] = 0;
                }
            }
        }

        return newMap;
    }

    /// <summary>
    /// Even-odd ray casting. For each cell, every outline segment that crosses row y, with one end
    /// strictly above it, and whose crossing lies right of x flips the cell's state; a cell equal
    /// to an outline point is inside at once. Example with outline (0,0), (4,0), (4,4), (0,4) and
    /// cell (2,2): only the crossing at x = 4 lies to the right, one flip, so the cell is inside.
    /// </summary>
    static bool[] GenerateInsideMap(List<Point> edge, int islandSize)
    {
        bool[] insideMap = Memory.NewArray<bool>(islandSize * islandSize);

        for (int y = 0; y < islandSize; ++y)
        {
            for (int x = 0; x < islandSize; ++x)
            {
                int index = y * islandSize + x;
                int j = 0;
                int k = edge.Count - 1;

                while (j < edge.Count)
                {
                    Point a = edge[j];
                    Point b = edge[k];

                    if (a.x == x && a.y == y)
                    {
                        insideMap[index] = true;
                        break;
                    }

                    // The straddle test runs first and guarantees a.y != b.y, so the division
                    // after it never divides by zero.
                    if ((a.y > y) != (b.y > y) &&
                        (x < ((b.x - a.x) * (y - a.y) / (b.y - a.y) + a.x)))
                    {
                        insideMap[index] = !insideMap[index];
                    }

                    // k trails j by one and starts at the last point, so the closing segment from
                    // the last point back to the first is tested too.
                    k = j++;
                }
            }
        }

        return insideMap;
    }

    /// <summary>
    /// Adds count rings of BelowSea tiles around the land; Generate calls it after the heights and
    /// the blur. Ring i + 1 sits (i + 1) / count of the way from the tile it grew from toward
    /// edgeHeight, so the last ring reaches edgeHeight. Example with count 2, edgeHeight 0 and a
    /// coast tile at 6: ring one is at 3, and ring two at lerp(3, 0, 1) = 0.
    /// </summary>
    static void ExtendBorders(List2D<TileInfo> tileMatrix, float edgeHeight, int count)
    {
        // The same half-size that Generate passes to GetPoint.
        float size = tileMatrix.Width / 2.0f;
        Queue<ExtendTile> queue = Memory.New<Queue<ExtendTile>>();

        for (int i = 0; i < count; ++i)
        {
            float height = (float)(i + 1) / (float)count;

            for (int row = 0; row < tileMatrix.Height; ++row)
            {
                for (int column = 0; column < tileMatrix.Width; ++column)
                {
                    TileInfo tileInfo = tileMatrix[column, row];

                    // Tiles with all four flags have no empty neighbour and are skipped. Before
                    // the first pass FillNeighbors has not run yet, so every tile is scanned, but
                    // interior tiles enqueue nothing.
                    if (tileInfo == null || tileInfo.neighbors == (Side.Left | Side.Right | Side.Up | Side.Down))
                    {
                        continue;
                    }

                    float heightTemp = Mathf.Lerp(tileInfo.point.y, edgeHeight, height);
                    
                    // A cell next to several tiles is queued once per tile, and the last entry
                    // dequeued sets its height.
                    if (IsNullInBounds(tileMatrix, column - 1, row))
                    {
                        queue.Enqueue(new ExtendTile()
                        {
                            x = column - 1,
                            y = row,
                            height = heightTemp
                        });
                    }

                    if (IsNullInBounds(tileMatrix, column + 1, row))
                    {
                        queue.Enqueue(new ExtendTile()
                        {
                            x = column + 1,
                            y = row,
                            height = heightTemp
                        });
                    }

                    if (IsNullInBounds(tileMatrix, column, row + 1))
                    {
                        queue.Enqueue(new ExtendTile()
                        {
                            x = column,
                            y = row + 1,
                            height = heightTemp
                        });
                    }

                    if (IsNullInBounds(tileMatrix, column, row - 1))
                    {
                        queue.Enqueue(new ExtendTile()
                        {
                            x = column,
                            y = row - 1,
                            height = heightTemp
                        });
                    }
                }
            }

            while (queue.Count > 0)
            {
                ExtendTile tile = queue.Dequeue();
                // The ring height goes into GetPoint where the land pass passed 0, because ring
                // tiles get no height pass of their own.
                Vector3 point = GetPoint(size, tile.x, tile.y, tile.height, 1.0f);

                TileInfo tileInfo = new TileInfo();
                tileInfo.point = point;
                tileInfo.neighbors = Side.None;
                tileInfo.height = Tile.Height.BelowSea;
                
                tileMatrix[tile.x, tile.y] = tileInfo;
            }

            // Refreshes the flags so the next ring grows from the tiles just added.
            FillNeighbors(tileMatrix);
        }
    }

    /// <summary>
    /// Rebuilds UVs with the same linear x/z mapping used while the meshes were built. uvs is
    /// written in place, so it must hold at least mesh.vertexCount entries.
    /// </summary>
    public override void GenerateUVsFromIslandMesh(Mesh mesh, ref Vector2[] uvs)
    {
        IslandValues values = Values.island;
        float dist = tileDistance / 2;
        float width = values.islandSize * (dist + dist);
        Vector3[] befores = mesh.vertices;
        
        for (int i = 0, c = mesh.vertexCount; i < c; ++i)
        {
            float realDist = values.islandSize * dist;
            uvs[i] = new Vector2((befores[i].x + realDist) / width, (befores[i].z + realDist) / width);
        }

        Debug.Log("UVS regenerated");
    }

    /// <summary>
    /// Per-cell working data. point is the cell position in grid units, with y holding the height,
    /// and isleIndex stays -1 for cells that no kept isle claims, border rings included.
    /// </summary>
    [Serializable]
    private class TileInfo
    {
        public Vector3 point;
        public Side neighbors;
        public Tile.Height height;
        public float leftUpHeight;
        public float rightUpHeight;
        public float leftDownHeight;
        public float rightDownHeight;
        public int isleIndex = -1;
    }

    /// <summary>
    /// A queued empty cell and the height its ring tile will get.
    /// </summary>
    private struct ExtendTile
    {
        public int x, y;
        public float height;
    }

    /// <summary>
    /// Which orthogonal neighbours hold tiles: Left is x - 1, Right x + 1, Up y + 1 and Down y - 1.
    /// </summary>
    [Flags]
    private enum Side
    {
        None = 0,
        Left = 1 << 0,
        Right = 1 << 1,
        Up = 1 << 2,
        Down = 1 << 3,
        All = Left | Right | Up | Down
    }
}
