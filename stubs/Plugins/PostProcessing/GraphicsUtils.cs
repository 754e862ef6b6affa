// Stand-in for Unity's post-processing stack: its graphics helpers.
namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// Destroys an object that the post-processing stack made (a material, a texture).
        /// </summary>
        public static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }
    }
}
