// Part of the engine stand-in (replaces Unity): lets a UI element say whether a point on the screen hits it.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
