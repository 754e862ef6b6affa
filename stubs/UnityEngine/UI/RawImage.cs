// Part of the engine stand-in (replaces Unity): RawImage, a UI element showing a texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        protected RawImage() { }

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}
