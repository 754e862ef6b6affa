/*
 * Scatters decoration meshes over an island's above-sea tiles and draws them each frame, choosing
 * for each tile which weighted entries to place and which mesh detail level to use from camera
 * distance. Setup sorts the entries, builds per-type index ranges, fixes random ratios and
 * placements for each tile, and groups tiles into bounding spheres registered with a Unity
 * CullingGroup. Culling events then add, remove or move tiles between per-object, per-level lists
 * of tile indices and matching transform matrices. Callers mark changed tiles with SetDirty, and
 * UpdateAndRender rebuilds those tiles and then draws every list, with or without instancing.
 * Awake must run before Setup, and Setup before UpdateAndRender.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Smooth.Pools;
using Smooth.Slinq;
using UnityEngine;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;

// ReSharper disable ArrangeAccessorOwnerBody
[IgnoreSaveValidator]
[AddComponentMenu("Island/Procedural Decorator")]
[RequireComponent(typeof(Island))]
public class ProceduralDecorator : MonoBehaviour
{
    [SerializeField]
    [Tooltip(
        "Auto - Auto detect instancing support\r\n" +
        "Normal - Force instancing OFF\r\n" +
        "Instanced - Force instancing ON - will crash if instancing is not supported")]
    private Mode _mode;

    [SerializeField]
    [Tooltip("Camera to cull against and render on\nUses main camera if null")]
    private Camera _cullingCamera;

    [SerializeField]
    [Tooltip("Camera to render decoration on\nRenders on all cameras if null\nThis should probably either be the same as the culling camera or null")]
    private Camera _renderCamera;

    [SerializeField]
    [Tooltip("Layer to render decoration on")]
    [Layer]
    private int _layer;

    [SerializeField]
    [Tooltip("Don't put decoration on tiles with any of these flags")]
    [EnumFlags]
    private Tile.Flag _ignoreFlags;

    /// <summary>
    /// Passed to the culling group as bounding distances, so a sphere's distance band index becomes
    /// the level of detail step for its tiles; a band past the last distance gives an index equal
    /// to the array length, which ClampLODStep maps to the last mesh.
    /// </summary>
    [SerializeField]
    [Tooltip("Each distance value indicates a band that is 'up to' that distance; the array [10, 20, 30] describes distance bands \"from 0 to 10m\", \"from 10m to 20m\" and \"from 20m to 30m.\"")]
    private float[] _lodDistances;

    [Serializable]
    [DebuggerDisplay("{name}")]
    private class ObjectData
    {
        [HideInInspector]
        // ReSharper disable once NotAccessedField.Local
        public string name;

        [Tooltip("Every mesh in the array is a LOD step")]
        public Mesh[] mesh;

        public Tile.Type tileType;

        [Tooltip(
            "Multiple objects can be visible on the same tile if they are in different regions.\n" +
            "There will be at most one object per region per tile.")]
        public Region region;

        /// <summary>
        /// Share of the tile's random ratio this entry claims within its region; entries of one
        /// region are tried in order, so a region whose ratios sum to 0.6 leaves a tile empty in
        /// that region about 40% of the time.
        /// </summary>
        [Range(0f, 1f)]
        public float ratio;
        public Material material;

        public ShadowCastingMode castShadows;
        public bool receiveShadows;
    }

    /// <summary>
    /// Matches the three Region values and the three placement matrices each tile gets in
    /// SetupRandoms.
    /// </summary>
    private const int RegionCount = 3;

    [SerializeField]
    private ObjectData[] _objectData;

    /// <summary>
    /// Per entry of _objectData at the same index: for each mesh level, a list of decorated tile
    /// indices and a list of their matrices kept in the same order, so position k in one list
    /// belongs with position k in the other.
    /// </summary>
    private class RuntimeObjectData
    {
        public List<int>[] tileIndices;
        public DividedList<Matrix4x4>[] matrices;
        public int lodSteps;

        /// <summary>
        /// Distance bands can outnumber meshes; with 3 meshes a step of 5 gives 2. A step of
        /// NotVisible would stay -1, so callers must never pass a hidden tile's distance.
        /// </summary>
        public int ClampLODStep(int step)
        {
            return Mathf.Min(step, lodSteps - 1);
        }
    }

    /// <summary>
    /// A run of _objectData entries sharing one tile type: start index and length.
    /// </summary>
    [DebuggerDisplay("{index}, {count}")]
    private struct IndexCount
    {
        public int index;
        public int count;
    }

    private CullingGroup _cullingGroup;

    private BoundingSphere[] _boundingSpheres;
    /// <summary>
    /// Only the first this many entries of _boundingSpheres and _sphereData are filled and handed
    /// to the culling group.
    /// </summary>
    private int _boundingSphereCount;

    /// <summary>
    /// Tiles covered by one bounding sphere, looked up by the culling event's sphere index.
    /// </summary>
    private struct SphereData
    {
        public List<int> tileIndices;
    }
    private SphereData[] _sphereData;

    private Dictionary<Tile.Type, IndexCount> _objectIndices;
    private RuntimeObjectData[] _runtimeData;

    /// <summary>
    /// For each tile, the _objectData indices currently placed on it, so removal and level changes
    /// find exactly the list entries that were added.
    /// </summary>
    private List<int>[] _tileObjectIndices;

    private const int NotVisible = -1;
    /// <summary>
    /// Current distance band for each tile, or NotVisible; it must still hold the band used when
    /// decorations were added until they are removed or moved.
    /// </summary>
    private int[] _tileDistance;

    private float[] _tileRatio;
    /// <summary>
    /// Three fixed placement matrices per tile, one per region, so a tile shows the same decoration
    /// in the same spot each time it is rebuilt.
    /// </summary>
    private Matrix4x4[][] _objectMatrices;

    private Action _renderFunc;
    private Action _renderObjects;
    private Action _renderObjectsInstanced;

    private UniqueList<int> _updateList;

    private Island _island;

    private const float SphereRadius = 10f;

    private enum Mode
    {
        Auto,
        Normal,
        Instanced
    }

    private enum Region
    {
        One,
        Two,
        Three
    }

    [ContextMenu("Sort Object Data")]
    private void SortObjectData()
    {
        // Sorting by tile type last is what groups each type into one contiguous run, which
        // SetupObjectIndices needs; AddDecorationTo also reads the entries of a run in region
        // order.
        _objectData =
            _objectData
            .Slinq()
            .OrderBy((a, b) => a.region.CompareTo(b.region))
            .OrderBy((a, b) => a.tileType.CompareTo(b.tileType))
            .ToList()
            .ToArray();
    }

    /// <summary>
    /// Averages the tile points; with no tiles the division is by zero, so the only caller passes a
    /// non-empty list.
    /// </summary>
    private Vector3 GetPoint(IEnumerable<Tile> tiles)
    {
        var pos = Vector3.zero;
        var c = 0;
        foreach(var tile in tiles)
        {
            pos += tile.point;
            c++;
        }

        pos /= c;
        return pos;
    }

    /// <summary>
    /// Builds one IndexCount per run of equal tile types; types [A, A, B, C, C, C] give A (0, 2), B
    /// (2, 1), C (3, 3). A type split into two runs would make Dictionary.Add throw, and an empty
    /// array leaves the map empty.
    /// </summary>
    private void SetupObjectIndices()
    {
        _objectIndices = new Dictionary<Tile.Type, IndexCount>(_objectData.Length);
        if(_objectData.Length > 0)
        {
            var previousType = _objectData[0].tileType;
            var indexCount = new IndexCount{index = 0, count = 0};
            foreach(var data in _objectData)
            {
                if(data.tileType == previousType)
                {
                    indexCount.count++;
                }
                else
                {
                    _objectIndices.Add(previousType, indexCount);
                    previousType = data.tileType;
                    indexCount.index += indexCount.count;
                    indexCount.count = 1;
                }
            }

            _objectIndices.Add(previousType, indexCount);
        }
    }

    private void SetupRuntimeData()
    {
        int objectCount = _objectData.Length;
        _runtimeData = Memory.NewArray<RuntimeObjectData>(objectCount);
        for(int i = 0; i < objectCount; i++)
        {
            int lodSteps = _objectData[i].mesh.Length;
            var data =
                new RuntimeObjectData
                {
                    lodSteps = lodSteps,
                    tileIndices = Memory.NewArray<List<int>>(lodSteps),
                    matrices = Memory.NewArray<DividedList<Matrix4x4>>(lodSteps)
                };
            for(int j = 0; j < lodSteps; j++)
            {
                data.tileIndices[j] = Memory.New<List<int>>();
                // 1023 matches the most matrices Graphics.DrawMeshInstanced accepts per call, and
                // RenderObjectsInstanced issues one call per sub-list.
                data.matrices[j] = new DividedList<Matrix4x4>(1023);
            }

            _runtimeData[i] = data;
        }

        int tileCount = _island.tileCount;
        _tileObjectIndices = Memory.NewArray<List<int>>(tileCount);
        for(int i = 0; i < tileCount; i++)
        {
            _tileObjectIndices[i] = new List<int>(objectCount);
        }

        _tileDistance = Memory.NewArray<int>(tileCount);
        for(int i = 0; i < tileCount; i++)
        {
            // Every tile starts hidden until its sphere's first culling event.
            _tileDistance[i] = NotVisible;
        }
    }

    /// <summary>
    /// Ratios and placements are drawn once here and reused, so removing and re-adding a tile never
    /// moves its decoration.
    /// </summary>
    private void SetupRandoms()
    {
        var tileData = _island.tiles;
        var tileCount = tileData.Count;
        _tileRatio = Memory.NewArray<float>(tileCount);
        for(int i = 0; i < tileCount; i++)
        {
            _tileRatio[i] = UnityEngine.Random.value;
        }

        _objectMatrices = Memory.NewArray<Matrix4x4[]>(tileCount);
        for(int i = 0; i < tileCount; i++)
        {
            float w0Ab = UnityEngine.Random.value;
            float w1Ab = UnityEngine.Random.value;

            var tile = tileData[i];

            var matrices = _objectMatrices[i] = Memory.NewArray<Matrix4x4>(RegionCount);
            // The same two weights, swapped for region two and halved for region three, give three
            // points inside the tile's triangle, each with a random yaw about the up axis.
            matrices[0] = Matrix4x4.TRS(MathfExt.PointInTriangle(tile.a, tile.b, tile.c, w0Ab, w1Ab), Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up), Vector3.one);
            matrices[1] = Matrix4x4.TRS(MathfExt.PointInTriangle(tile.a, tile.b, tile.c, w1Ab, w0Ab), Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up), Vector3.one);
            matrices[2] = Matrix4x4.TRS(MathfExt.PointInTriangle(tile.a, tile.b, tile.c, w0Ab / 2f, w1Ab / 2f), Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up), Vector3.one);
        }
    }

    private void SetupSpheres()
    {
        // Sphere size in tiles, from a 10 unit world radius; a tile size of 2 gives 5, and the
        // derived steps below are 4, 8 and 16, so each sphere covers blocks 16 tiles wide and 8
        // deep.
        var sphereRadius = Mathf.CeilToInt(SphereRadius / _island.tileSize);
        var sphereRadiusBy2 = sphereRadius - 1;
        var sphereRadiusBy4 = sphereRadiusBy2 * 2;
        var sphereRadiusBy8 = sphereRadiusBy4 * 2;

        var widthCount = _island.widthCount;
        var heightCount = _island.heightCount;

        // Upper bound on the number of blocks; blocks left with no tiles after the sea filter get
        // no sphere, so the used count can be smaller.
        var w = Mathf.CeilToInt((float)widthCount / sphereRadiusBy8);
        var h = Mathf.CeilToInt((float)heightCount / sphereRadiusBy4);

        _boundingSpheres = Memory.NewArray<BoundingSphere>(w * h);
        _sphereData = Memory.NewArray<SphereData>(w * h);

        var tiles = ListPool<Tile>.Instance.Borrow();

        int sphereIndex = 0;
        for(int z = 0; z < heightCount; z += sphereRadiusBy4)
        {
            for(int x = 0; x < widthCount; x += sphereRadiusBy8)
            {
                tiles.Clear();
                IslandGetters.GetFilledRectangle(_island, tiles, x, z, sphereRadiusBy8, sphereRadiusBy4);
                // Below-sea tiles are dropped, so they never receive decoration through culling
                // events.
                tiles.RemoveAll(TileHelpers.isBelowSea);
                if(tiles.Count > 0)
                {
                    var pos = GetPoint(tiles);
                    // The sphere sits at the mean of its tiles' points with the fixed world
                    // radius, not a radius fitted to the block.
                    _boundingSpheres[sphereIndex] = new BoundingSphere(pos, SphereRadius);
                    _sphereData[sphereIndex] =
                        new SphereData
                        {
                            tileIndices = tiles.Slinq().Select(tile => tile.index).ToList()
                        };

                    sphereIndex++;
                }
            }
        }

        ListPool<Tile>.Instance.Release(tiles);

        _boundingSphereCount = sphereIndex;
    }

    private void SetupRenderFunc()
    {
        switch(_mode)
        {
            case Mode.Auto:
                // Auto picks instancing only when the system supports it and every entry's
                // material has instancing enabled; the delegate comparison avoids logging again
                // when the choice is unchanged.
                if(SystemInfo.supportsInstancing && _objectData.Slinq().All(d => d.material.enableInstancing))
                {
                    if(_renderFunc != _renderObjectsInstanced)
                    {
                        Debug.Log("Instancing support detected - enabled", this);
                        _renderFunc = _renderObjectsInstanced;
                    }
                }
                else
                {
                    if(_renderFunc != _renderObjects)
                    {
                        Debug.Log("Instancing support NOT detected - disabled", this);
                        _renderFunc = _renderObjects;
                    }
                }

                break;

            case Mode.Normal:
                _renderFunc = _renderObjects;
                break;

            case Mode.Instanced:
                _renderFunc = _renderObjectsInstanced;
                break;
        }
    }

    private void SetDistance(IEnumerable<int> tileIndices, int distance)
    {
        foreach(int i in tileIndices)
        {
            _tileDistance[i] = distance;
        }
    }

    /// <summary>
    /// For each tile whose flags avoid _ignoreFlags and whose type has entries, walks that type's
    /// run and places at most one entry per region. Within a region the tile ratio is reduced by
    /// each entry's ratio until an entry's ratio exceeds what is left; that entry is placed.
    /// Example: ratio 0.5 with region One entries 0.3 and 0.4 leaves 0.2 after the first, so the
    /// second is placed. Setting regionIndex past the placed region makes later entries of it skip.
    /// </summary>
    private void AddDecorationTo(IEnumerable<int> tileIndices)
    {
        foreach(int i in tileIndices)
        {
            var type = _island.tileTypes[i];
            var flags = _island.tileFlags[i];
            float tileRatio = _tileRatio[i];
            var matrices = _objectMatrices[i];
            // Read as the level step, so the tile's distance must be set before this runs.
            int lodStep = _tileDistance[i];
            var objectIndices = _tileObjectIndices[i];

            IndexCount indexCount;
            if((int)(flags & _ignoreFlags) == 0 && _objectIndices.TryGetValue(type, out indexCount))
            {
                int regionIndex = 0;
                int currentRegion = -1;
                float objectRatio = tileRatio;
                for(int j = indexCount.index, end = j + indexCount.count; j < end; j++)
                {
                    var data = _objectData[j];
                    var region = (int)data.region;
                    if(region != currentRegion)
                    {
                        currentRegion = region;
                        objectRatio = tileRatio;
                    }

                    if(regionIndex > region)
                    {
                        continue;
                    }

                    if(objectRatio >= data.ratio)
                    {
                        objectRatio -= data.ratio;
                        continue;
                    }

                    regionIndex = region + 1;
                    objectRatio = tileRatio;

                    var runtimeData = _runtimeData[j];
                    var index = runtimeData.ClampLODStep(lodStep);
                    runtimeData.tileIndices[index].Add(i);
                    runtimeData.matrices[index].Add(matrices[region]);

                    // Recorded so RemoveDecorationFrom and UpdateDistanceOn can find this entry
                    // again.
                    objectIndices.Add(j);
                }
            }
        }
    }

    /// <summary>
    /// For each tile, finds its position in each recorded entry's tile list at the tile's current
    /// level and removes that position from both parallel lists, then forgets the recorded entries.
    /// The tile's distance must still be the one used when it was added.
    /// </summary>
    private void RemoveDecorationFrom(IEnumerable<int> tileIndices)
    {
        foreach(int i in tileIndices)
        {
            int lodStep = _tileDistance[i];
            var objectIndices = _tileObjectIndices[i];
            foreach(int j in objectIndices)
            {
                var runtimeData = _runtimeData[j];
                var index = runtimeData.ClampLODStep(lodStep);
                var list = runtimeData.tileIndices[index];
                int listIndex = list.IndexOf(i);
                list.RemoveAt(listIndex);
                runtimeData.matrices[index].RemoveAt(listIndex);
            }

            objectIndices.Clear();
        }
    }

    /// <summary>
    /// Moves each recorded entry of a tile from the list for its old level to the list for the new
    /// one, keeping the matrix with it; the stored distance is updated only after, because the old
    /// level is read from it.
    /// </summary>
    private void UpdateDistanceOn(IEnumerable<int> tileIndices, int distance)
    {
        foreach(int i in tileIndices)
        {
            int lodStep = _tileDistance[i];
            var objectIndices = _tileObjectIndices[i];
            foreach(int j in objectIndices)
            {
                var data = _runtimeData[j];
                int oldIndex = data.ClampLODStep(lodStep);
                int index = data.ClampLODStep(distance);

                var list = data.tileIndices[oldIndex];
                int listIndex = list.IndexOf(i);
                list.RemoveAt(listIndex);
                var matrix = data.matrices[oldIndex].TakeAt(listIndex);

                data.tileIndices[index].Add(i);
                data.matrices[index].Add(matrix);
            }

            _tileDistance[i] = distance;
        }
    }

    /// <summary>
    /// Order matters: distance is set before adding, since AddDecorationTo reads it, and
    /// decorations are removed before the distance is reset to NotVisible.
    /// </summary>
    private void CullingStateChanged(CullingGroupEvent sphere)
    {
        var data = _sphereData[sphere.index];
        var tileIndices = data.tileIndices;
        if(sphere.hasBecomeVisible)
        {
            SetDistance(tileIndices, sphere.currentDistance);
            AddDecorationTo(tileIndices);
        }
        else if(sphere.hasBecomeInvisible)
        {
            RemoveDecorationFrom(tileIndices);
            SetDistance(tileIndices, NotVisible);
        }
        else if(sphere.isVisible && sphere.currentDistance != sphere.previousDistance)
        {
            UpdateDistanceOn(tileIndices, sphere.currentDistance);
        }
    }

    /// <summary>
    /// Draws one mesh per placed matrix with submesh 0, using the mesh of each level's index.
    /// </summary>
    private void RenderObjects()
    {
        int objectCount = _objectData.Length;

        for(int i = 0; i < objectCount; i++)
        {
            var objectData = _objectData[i];
            var runtimeData = _runtimeData[i];
            int lodSteps = runtimeData.matrices.Length;
            for(int j = 0; j < lodSteps; j++)
            {
                var mesh = objectData.mesh[j];
                var matrices = runtimeData.matrices[j];
                foreach(var matrix in matrices)
                {
                    Graphics.DrawMesh(mesh, matrix, objectData.material, _layer, _renderCamera, 0, null, objectData.castShadows, objectData.receiveShadows);
                }
            }
        }
    }

    private void RenderObjectsInstanced()
    {
        int objectCount = _objectData.Length;

        for(int i = 0; i < objectCount; i++)
        {
            var objectData = _objectData[i];
            var runtimeData = _runtimeData[i];
            int lodSteps = runtimeData.lodSteps;
            for(int j = 0; j < lodSteps; j++)
            {
                var mesh = objectData.mesh[j];
                var matrices = runtimeData.matrices[j];
                int listCount = matrices.ListCount;
                for(int k = 0; k < listCount; k++)
                {
                    Graphics.DrawMeshInstanced(mesh, 0, objectData.material, matrices.ListAt(k), null, objectData.castShadows, objectData.receiveShadows, _layer, _renderCamera);
                }
            }
        }
    }

    /// <summary>
    /// Cached into _isInvisible in Setup, so UpdateAndRender reuses one delegate each frame instead
    /// of converting the method group every call.
    /// </summary>
    private bool IsInvisible(int index)
    {
        return _tileDistance[index] == NotVisible;
    }

    public void Setup()
    {
        if(!_cullingCamera)
        {
            _cullingCamera = Camera.main;
        }

        _updateList = new UniqueList<int>(_island.tileCount);
        _isInvisible = IsInvisible;

        // Order is required: indices depend on the sorted entries, runtime lists on the entry
        // count, and spheres must exist before the culling group receives them.
        SortObjectData();
        SetupObjectIndices();
        SetupRuntimeData();
        SetupRandoms();
        SetupSpheres();

        _cullingGroup = Memory.New<CullingGroup>();
        _cullingGroup.targetCamera = _cullingCamera;
        _cullingGroup.SetBoundingSpheres(_boundingSpheres);
        _cullingGroup.SetBoundingSphereCount(_boundingSphereCount);
        _cullingGroup.SetDistanceReferencePoint(_cullingCamera.transform);
        // Band boundaries from _lodDistances decide the distance values that CullingStateChanged
        // receives.
        _cullingGroup.SetBoundingDistances(_lodDistances);
        _cullingGroup.onStateChanged += CullingStateChanged;
        Debug.LogFormat("Culling group is {0}", _cullingGroup.enabled ? "enabled" : "disabled");

        SetupRenderFunc();
    }

    /// <summary>
    /// Queues a tile to be rebuilt on the next UpdateAndRender, so changes to its type or flags
    /// take effect.
    /// </summary>
    public void SetDirty(int tileIndex)
    {
        _updateList.Add(tileIndex);
    }

    public void SetDirty(Tile tile)
    {
        _updateList.Add(tile.index);
    }

    public void SetDirty(IEnumerable<Tile> tiles)
    {
        foreach(var tile in tiles)
        {
            _updateList.Add(tile.index);
        }
    }

    private Predicate<int> _isInvisible;
    /// <summary>
    /// Hidden tiles are dropped first because they hold no decoration and their NotVisible distance
    /// would give an invalid level index in AddDecorationTo; the rest are removed and re-added from
    /// current tile data, then the queue is emptied and everything is drawn.
    /// </summary>
    public void UpdateAndRender()
    {
        _updateList.RemoveAll(_isInvisible);
        RemoveDecorationFrom(_updateList);
        AddDecorationTo(_updateList);
        _updateList.Clear();

        _renderFunc();
    }

    /// <summary>
    /// The cached delegates let SetupRenderFunc compare against the current choice.
    /// </summary>
    private void Awake()
    {
        _island = GetComponent<Island>();
        _renderObjects = RenderObjects;
        _renderObjectsInstanced = RenderObjectsInstanced;
    }

    /// <summary>
    /// The null check covers a component destroyed before Setup created the culling group.
    /// </summary>
    private void OnDestroy()
    {
        if(_cullingGroup != null)
        {
            _cullingGroup.Dispose();
            _cullingGroup = null;
        }
    }
}
