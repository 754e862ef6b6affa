// Part of the engine stand-in (replaces Unity): LayoutElement: here, whether a layout leaves its object out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps only ignoreLayout, no sizes; unlike Unity, disabling it marks no layout for rebuild.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        private bool m_IgnoreLayout;

        protected LayoutElement() { }

        public virtual bool ignoreLayout
        {
            get { return m_IgnoreLayout; }
            set
            {
                if (m_IgnoreLayout != value)
                {
                    m_IgnoreLayout = value;
                    SetDirty();
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        private void SetDirty()
        {
            if (IsActive())
            {
                LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
            }
        }
    }
}
