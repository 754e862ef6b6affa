/*
 * Builds a flat square island where each grid cell becomes two triangles and each triangle a
 * Lowland desert Tile, starting a new mesh whenever a cell would pass VERTEX_CAP. A first pass
 * emits vertices, triangles and tiles. A second pass gives each tile its index, world-space
 * corners and centre from the finished meshes. GenerateUVsFromIslandMesh maps vertex x and z onto
 * 0..1 across the island.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Island/Generator/Flat Island")]
public class FlatIslandGenerator : IIslandGenerator {
    public override void Generate(out List<Tile> tilesResult, out List2D<Tile> tiles2DResult, List<Mesh> meshes, out int mainLandIndex, int islandSize) {
        float offset = islandSize / 2f;

        int meshIndex = 0;
        Mesh mesh = BeginMesh(meshIndex);
        meshes.Add(mesh);

        // Six unshared vertices per cell make this the exact vertex count, which oversizes the
        // tile list; TrimExcess later drops the slack.
        int estimatedTileCount = islandSize * islandSize * 6;
        List<Tile> tiles = new List<Tile>(estimatedTileCount);
        // Twice as wide as islandSize because each cell holds two tiles side by side: cell i = 3
        // gives x 6 and 7.
        List2D<Tile> tiles2D = new List2D<Tile>(islandSize * 2, islandSize);
        List<Vector3> vertices = new List<Vector3>(estimatedTileCount);
        List<int> triangles = new List<int>(estimatedTileCount * 2);
        float distance = tileDistance / 2f;
        for (int j = 0; j < islandSize; j++) {
            for (int i = 0; i < islandSize; i++) {
                // Checked per cell, so both triangles of a cell always stay in one mesh.
                if (vertices.Count + 6 > VERTEX_CAP) {
                    EndMesh(mesh, vertices.ToArray(), triangles.ToArray(), null);
                    CreateMeshObject(meshIndex, mesh);
                    mesh = BeginMesh(++meshIndex);
                    meshes.Add(mesh);
                    vertices.Clear();
                    triangles.Clear();
                }

                // A is the cell's first vertex: tile1 uses A to A+2 and tile2 uses A+3 to A+5, the
                // three-vertex layout Colors writes to.
                int A = vertices.Count;
                Vector3 center = GetPoint(offset, i, j, 0, tileDistance);
                vertices.Add(new Vector3(center.x - distance, center.y, center.z + distance));
                vertices.Add(new Vector3(center.x + distance, center.y, center.z + distance));
                vertices.Add(new Vector3(center.x - distance, center.y, center.z - distance));
                vertices.Add(new Vector3(center.x + distance, center.y, center.z + distance));
                vertices.Add(new Vector3(center.x + distance, center.y, center.z - distance));
                vertices.Add(new Vector3(center.x - distance, center.y, center.z - distance));
                triangles.Add(A);
                triangles.Add(A + 1);
                triangles.Add(A + 2);
                triangles.Add(A + 3);
                triangles.Add(A + 4);
                triangles.Add(A + 5);

                Tile tile1 = new Tile {
                    meshIndex = meshIndex,
                    vertexIndex = A,
                    height = Tile.Height.Lowland
                };

                Tile tile2 = new Tile {
                    meshIndex = meshIndex,
                    vertexIndex = A + 3,
                    height = Tile.Height.Lowland
                };

                tile1.x = i * 2;
                tile1.y = j;
                tiles2D[tile1.x, tile1.y] = tile1;
                tiles.Add(tile1);

                tile2.x = i * 2 + 1;
                tile2.y = j;
                tiles2D[tile2.x, tile2.y] = tile2;
                tiles.Add(tile2);
            }
        }
        EndMesh(mesh, vertices.ToArray(), triangles.ToArray(), null);

        CreateMeshObject(meshIndex, mesh);
        tiles.TrimExcess();

        meshIndex = -1;
        Vector3[] meshVertices = null;
        // Tiles are ordered by mesh, so the vertex array is refetched only when meshIndex changes.
        for (int i = 0, count = tiles.Count; i < count; i++) {
            Tile tile = tiles[i];
            if (tile.meshIndex != meshIndex) {
                meshIndex = tile.meshIndex;
                meshVertices = meshes[meshIndex].vertices;
            }
            tile.index = i;
            tile.a = parent.TransformPoint(meshVertices[tile.vertexIndex]);
            tile.b = parent.TransformPoint(meshVertices[tile.vertexIndex + 1]);
            tile.c = parent.TransformPoint(meshVertices[tile.vertexIndex + 2]);
            // point is the centroid of the three world-space corners.
            tile.point = (tile.a + tile.b + tile.c) / 3f;
            tile.SetType(Tile.Type.Desert);
            tile.isleIndex = 0;
        }

        mainLandIndex = 0;
        tilesResult = tiles;
        tiles2DResult = tiles2D;
    }


    public override void GenerateUVsFromIslandMesh(Mesh mesh, ref Vector2[] uvs) {
        IslandValues islandValues = Values.island;
        float halfTileDistance = tileDistance / 2f;
        float islandMeshDimension = islandValues.islandSize * (halfTileDistance + halfTileDistance);
        for (int i = 0; i < mesh.vertexCount; i++) {
            float islandMeshOffset = islandValues.islandSize * (halfTileDistance);

            // With islandSize 10 and tileDistance 1, the offset is 5 and the dimension 10, so x =
            // −5 maps to 0 and x = 5 maps to 1.
            uvs[i] = new Vector2((mesh.vertices[i].x + islandMeshOffset) / islandMeshDimension, (mesh.vertices[i].z + islandMeshOffset) / islandMeshDimension);
        }
        Debug.Log("UVS regenerated");
    }
}
