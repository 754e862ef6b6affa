// Part of the engine stand-in (replaces Unity): Sprite, a part of a texture, kept and never drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D textureValue;
        [SerializeField] private Rect rectValue;

        private Sprite() { }

        /// <summary>A sprite of the rect of the texture; the pivot only places it when drawn.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect
            };
        }

        public Texture2D texture { get { return textureValue; } }

        public Rect rect { get { return rectValue; } }
    }
}
