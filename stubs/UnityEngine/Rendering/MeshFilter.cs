// Part of the engine stand-in (replaces Unity): MeshFilter, which holds the mesh that a MeshRenderer would draw.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh sharedMeshValue;

        public Mesh sharedMesh
        {
            get { return sharedMeshValue; }
            set { sharedMeshValue = value; }
        }
    }
}
