// Part of the engine stand-in (replaces Unity): what a raycast of the event system hit.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
