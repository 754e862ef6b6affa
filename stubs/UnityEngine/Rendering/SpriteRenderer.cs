// Part of the engine stand-in (replaces Unity): SpriteRenderer, which keeps its sprite and color and draws nothing.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite spriteValue;
        [SerializeField] private Color colorValue = Color.white;

        public Sprite sprite
        {
            get { return spriteValue; }
            set { spriteValue = value; }
        }

        public Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }
    }
}
