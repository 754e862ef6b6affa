// Part of the engine stand-in (replaces Unity): Cursor: whether the mouse cursor is shown and where it is held.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }
}
