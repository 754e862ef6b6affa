// Part of the engine stand-in (replaces Unity): Image, a UI element showing a sprite, maybe filled in part.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Type m_Type = Type.Simple;
        [SerializeField]
        private FillMethod m_FillMethod = FillMethod.Radial360;
        [Range(0f, 1f)]
        [SerializeField]
        private float m_FillAmount = 1f;
        [SerializeField]
        private bool m_FillClockwise = true;

        protected Image() { }

        /// <summary>
        /// Unlike Unity's Image, which marks the graphic for a redraw when these values change, the
        /// setters here only store them.
        /// </summary>
        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set { m_FillMethod = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public bool fillClockwise
        {
            get { return m_FillClockwise; }
            set { m_FillClockwise = value; }
        }
    }
}
