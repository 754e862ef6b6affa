// Part of the engine stand-in (replaces Unity): Mesh, which keeps its vertices, triangles, colors and uvs, and its bounds.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] private Vector3[] verticesValue = new Vector3[0];
        [SerializeField] private Vector3[] normalsValue = new Vector3[0];
        [SerializeField] private int[] trianglesValue = new int[0];
        [SerializeField] private Color32[] colorsValue = new Color32[0];
        [SerializeField] private Vector2[] uvValue = new Vector2[0];
        [SerializeField] private Vector2[] uv2Value = new Vector2[0];
        [SerializeField] private Bounds boundsValue;
        // Blend shapes come with an imported model; the scene's builder sets how many.
        [SerializeField] private int blendShapes;

        public Mesh() { }

        // The arrays are copied in and out, as the engine does.

        public Vector3[] vertices
        {
            get { return (Vector3[])verticesValue.Clone(); }
            set { verticesValue = (Vector3[])value.Clone(); }
        }

        public int vertexCount { get { return verticesValue.Length; } }

        public Vector3[] normals
        {
            get { return (Vector3[])normalsValue.Clone(); }
            set { normalsValue = (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])trianglesValue.Clone(); }
            set { trianglesValue = (int[])value.Clone(); }
        }

        public Color32[] colors32
        {
            get { return (Color32[])colorsValue.Clone(); }
            set { colorsValue = (Color32[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvValue.Clone(); }
            set { uvValue = (Vector2[])value.Clone(); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])uv2Value.Clone(); }
            set { uv2Value = (Vector2[])value.Clone(); }
        }

        public int blendShapeCount { get { return blendShapes; } }

        /// <summary>The box around the vertices, as last computed by RecalculateBounds.</summary>
        public Bounds bounds
        {
            get { return boundsValue; }
            set { boundsValue = value; }
        }

        public void RecalculateBounds()
        {
            if (verticesValue.Length == 0)
            {
                boundsValue = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = verticesValue[0], max = verticesValue[0];
            foreach (Vector3 v in verticesValue)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            boundsValue = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex's normal: the mean of its triangles' normals, weighted by their areas.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[verticesValue.Length];
            for (int i = 0; i + 2 < trianglesValue.Length; i += 3)
            {
                int a = trianglesValue[i], b = trianglesValue[i + 1], c = trianglesValue[i + 2];
                Vector3 normal = Vector3.Cross(verticesValue[b] - verticesValue[a], verticesValue[c] - verticesValue[a]);
                sums[a] += normal;
                sums[b] += normal;
                sums[c] += normal;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            normalsValue = sums;
        }

        /// <summary>Tangents only serve lighting when drawing, which the stand-in doesn't do; it keeps none.</summary>
        public void RecalculateTangents() { }
    }
}
