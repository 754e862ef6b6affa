/*
 * Base class for island generators. Subclasses build tiles and meshes in Generate. The static
 * helpers map grid cells to positions and fill meshes. CreateMeshObject places a finished mesh
 * under parent as an object that renders and collides. A mesh is started with BeginMesh, filled
 * with EndMesh, and then passed to CreateMeshObject.
 */
using System.Collections.Generic;
using UnityEngine;

[IgnoreSaveValidator]
public abstract class IIslandGenerator : MonoBehaviour
{
    public Transform parent;

    [Layer]
    public int layer;

    [SerializeField]
    private Material[] materials;

    protected IIslandGenerator()
    {
    }

    public const int VERTEX_CAP = 65000;

    public abstract void Generate(out List<Tile> tilesResult, out List2D<Tile> tiles2DResult, List<Mesh> meshes, out int mainLandIndex, int islandSize);

    public abstract void GenerateUVsFromIslandMesh(Mesh mesh, ref Vector2[] uvs);

    public float tileDistance = 2f;

    public static Vector3 GetPoint(float halfIslandSize, int x, int y, float height, float tileSize)
    {
        // Centres the grid on the origin and maps y to the z axis. For example, halfIslandSize 5,
        // x 0 and tileSize 2 give an x of -10.
        return new Vector3((x - halfIslandSize) * tileSize, height, (y - halfIslandSize) * tileSize);
    }

    public static Mesh BeginMesh(int index)
    {
        Mesh mesh = Memory.New<Mesh>();
        mesh.name = "Island " + index;
        return mesh;
    }

    public static void EndMesh(Mesh mesh, Vector3[] vertices, int[] triangles, Vector2[] uvs)
    {
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.colors32 = Memory.NewArray<Color32>(vertices.Length);
        mesh.uv = uvs;
        mesh.uv2 = Memory.NewArray<Vector2>(vertices.Length);
        // Tangents are recalculated after the normals and uvs are assigned, because they are
        // derived from both.
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();
        mesh.RecalculateBounds();
    }

    public GameObject CreateMeshObject(int index, Mesh mesh)
    {
        GameObject meshObject = new GameObject("Mesh " + index, new System.Type[]
        {
            typeof(MeshFilter),
            typeof(MeshRenderer),
            typeof(MeshCollider)
        });
        meshObject.transform.parent = this.parent;
        // A zero local position keeps the mesh vertices relative to parent.
        meshObject.transform.localPosition = Vector3.zero;
        meshObject.layer = this.layer;
        meshObject.GetComponent<MeshFilter>().sharedMesh = mesh;
        meshObject.GetComponent<MeshRenderer>().sharedMaterials = this.materials;
        MeshCollider meshCollider = meshObject.GetComponent<MeshCollider>();
        meshCollider.sharedMesh = null;
        meshCollider.sharedMesh = mesh;
        return meshObject;
    }
}
