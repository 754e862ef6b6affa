// Part of the engine stand-in (replaces Unity): Canvas, the root of a UI; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private bool m_PixelPerfect;
        [SerializeField]
        private bool m_OverridePixelPerfect;
        [SerializeField]
        private int m_SortingOrder;

        public bool pixelPerfect
        {
            get { return m_PixelPerfect; }
            set { m_PixelPerfect = value; }
        }

        public bool overridePixelPerfect
        {
            get { return m_OverridePixelPerfect; }
            set { m_OverridePixelPerfect = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>The canvas nearest the root among this one and the canvases above it.</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }

        /// <summary>Brings every canvas up to date now: the layouts marked for rebuild are rebuilt.</summary>
        public static void ForceUpdateCanvases()
        {
            UI.LayoutRebuilder.RebuildMarked();
        }
    }
}
