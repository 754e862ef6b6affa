// Part of the engine stand-in (replaces Unity): Physics queries, RaycastHit and QueryTriggerInteraction. The stand-in has no physics world
// and no shapes: a ray from the main camera under the pointer, while the host holds the pointer over an object of the world
// (EngineHost.PointAt), meets that object and then the objects it stands in (its parents), nearest first, each where it has an
// enabled collider, all at the object's position; every other cast finds nothing.
using System.Collections.Generic;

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

        internal RaycastHit(Vector3 point, float distance, Collider collider)
        {
            pointValue = point;
            distanceValue = distance;
            colliderValue = collider;
            triangleIndexValue = 0;
        }

        public Vector3 point { get { return pointValue; } }

        public float distance { get { return distanceValue; } }

        /// <summary>The index of the mesh triangle hit, for a hit on a mesh collider.</summary>
        public int triangleIndex { get { return triangleIndexValue; } }

        public Collider collider { get { return colliderValue; } }

        public Transform transform { get { return colliderValue != null ? colliderValue.transform : null; } }
    }

    public static class Physics
    {
        // The layers a cast without a mask meets: all but "Ignore Raycast".
        private const int DefaultRaycastLayers = ~(1 << 2);

        // What most casts find, shared and never added to.
        private static readonly List<RaycastHit> none = new List<RaycastHit>();

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return Hits(ray, maxDistance, layerMask).Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Hits(ray, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(ray, out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return RaycastAll(ray, maxDistance, DefaultRaycastLayers);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Hits(ray, maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return RaycastAll(ray, maxDistance, layerMask);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            return false;
        }

        // What the ray meets: nothing, unless it is the main camera's ray under the pointer and the pointer is over an object of the world.
        private static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            GameObject over = EngineHost.WorldPointer;
            Camera camera = over != null ? Camera.main : null;
            if (camera == null)
            {
                return none;
            }
            Ray underPointer = camera.ScreenPointToRay(Input.mousePosition);
            Vector3 point = over.transform.position;
            float distance = Vector3.Distance(ray.origin, point);
            if (Vector3.Distance(ray.origin, underPointer.origin) > 0.01f || Vector3.Dot(ray.direction, underPointer.direction) < 0.9999f || distance > maxDistance)
            {
                return none;
            }
            List<RaycastHit> hits = new List<RaycastHit>();
            for (Transform t = over.transform; t != null; t = t.parent)
            {
                Collider collider = t.GetComponent<Collider>();
                if (collider != null && collider.enabled && (layerMask & (1 << t.gameObject.layer)) != 0)
                {
                    hits.Add(new RaycastHit(point, distance, collider));
                }
            }
            return hits;
        }
    }
}
