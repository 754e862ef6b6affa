// Part of the engine stand-in (replaces Unity): Graphic, the base of the UI elements that would be drawn: holds color and material.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        protected Material m_Material;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private bool m_RaycastTarget = true;

        protected Graphic() { }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The canvas this element is under.</summary>
        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>(); }
        }

        /// <summary>Marks the material as changed; it would be taken again at the next draw, and nothing is drawn here.</summary>
        public virtual void SetMaterialDirty() { }
    }
}
