// Part of the engine stand-in (replaces Unity): Collider, BoxCollider and MeshCollider, which keep their shape; a ray from the camera under the pointer meets the
// collider of the object of the world that the host holds the pointer over, and those of its parents (Physics).
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>The world-space box around the collider; an empty one while it is off.</summary>
        public Bounds bounds
        {
            get
            {
                if (!enabledValue || !gameObject.activeInHierarchy)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                return Renderer.ToWorld(LocalBounds(), transform.localToWorldMatrix);
            }
        }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] private Vector3 centerValue = Vector3.zero;
        [SerializeField] private Vector3 sizeValue = Vector3.one;

        internal override Bounds LocalBounds()
        {
            return new Bounds(centerValue, sizeValue);
        }
    }

    public sealed class MeshCollider : Collider
    {
        [SerializeField] private Mesh sharedMeshValue;

        public Mesh sharedMesh
        {
            get { return sharedMeshValue; }
            set { sharedMeshValue = value; }
        }

        internal override Bounds LocalBounds()
        {
            return sharedMeshValue != null ? sharedMeshValue.bounds : base.LocalBounds();
        }
    }
}
