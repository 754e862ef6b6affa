// Part of the engine stand-in (replaces Unity): CanvasRenderer: holds the alpha a UI element would be drawn with.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private float m_Alpha = 1f;

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }
    }
}
