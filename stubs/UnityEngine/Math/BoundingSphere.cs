// Part of the engine stand-in (replaces Unity): a sphere for culling groups.
namespace UnityEngine
{
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad)
        {
            position = pos;
            radius = rad;
        }
    }
}
