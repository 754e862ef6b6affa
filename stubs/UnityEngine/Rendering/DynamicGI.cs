// Part of the engine stand-in (replaces Unity): DynamicGI.
namespace UnityEngine
{
    public static class DynamicGI
    {
        /// <summary>Recomputes the ambient lighting from the skybox for drawing: the stand-in lights nothing, so there is nothing to recompute.</summary>
        public static void UpdateEnvironment() { }
    }
}
