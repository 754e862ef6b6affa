// Part of the engine stand-in (replaces Unity): Graphics and MaterialPropertyBlock; the stand-in draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock { }

    public static class Graphics
    {
        /// <summary>Queues a mesh to draw this frame: nothing is drawn here.</summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex,
            MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
        }

        /// <summary>Queues many copies of a mesh to draw this frame: nothing is drawn here.</summary>
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, List<Matrix4x4> matrices,
            MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows, int layer, Camera camera)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
            // The engine takes at most 1023 instances a call.
            if (matrices.Count > 1023)
            {
                throw new ArgumentOutOfRangeException("matrices", "Matrices array count cannot exceed 1023.");
            }
        }
    }

    /// <summary>Immediate drawing: the stand-in draws nothing.</summary>
    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }

        public static void PopMatrix() { }

        public static void Begin(int mode) { }

        public static void Vertex(Vector3 v) { }

        public static void End() { }
    }

    public static class Gizmos
    {
        /// <summary>Draws in the editor's scene view alone: there is none here.</summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
