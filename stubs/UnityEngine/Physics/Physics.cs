// Part of the engine stand-in (replaces Unity): Physics queries, RaycastHit and QueryTriggerInteraction. The stand-in has no physics world:
// colliders take part in no query, so every cast finds nothing.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        private Vector3 pointValue;
        private float distanceValue;
        private Collider colliderValue;
        private int triangleIndexValue;

        public Vector3 point { get { return pointValue; } }

        public float distance { get { return distanceValue; } }

        /// <summary>The index of the mesh triangle hit, for a hit on a mesh collider.</summary>
        public int triangleIndex { get { return triangleIndexValue; } }

        public Transform transform { get { return colliderValue != null ? colliderValue.transform : null; } }
    }

    public static class Physics
    {
        private static readonly RaycastHit[] none = new RaycastHit[0];

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return none;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return none;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return none;
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            return false;
        }
    }
}
