// Part of the engine stand-in (replaces Unity): Collider2D. The stand-in has no 2D physics world and no shape, so no point is inside it.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }
}
