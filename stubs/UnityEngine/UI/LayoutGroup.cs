// Part of the engine stand-in (replaces Unity): LayoutGroup, the base of the layouts that place a RectTransform's children.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();
        [SerializeField]
        protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        protected DrivenRectTransformTracker m_Tracker;

        // The sizes this layout asks of its parent (a parent layout or a fitter reads them), per axis.
        private Vector2 m_TotalMinSize = Vector2.zero;
        private Vector2 m_TotalPreferredSize = Vector2.zero;
        private Vector2 m_TotalFlexibleSize = Vector2.zero;

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

        protected LayoutGroup() { }

        public RectOffset padding
        {
            get { return m_Padding; }
            set { SetProperty(ref m_Padding, value); }
        }

        protected RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The active children that take part in the layout, as gathered by CalculateLayoutInputHorizontal.</summary>
        protected List<RectTransform> rectChildren
        {
            get { return m_RectChildren; }
        }

        /// <summary>Gathers the children to lay out: the active ones, but those whose every LayoutElement ignores the layout.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            List<LayoutElement> ignorers = new List<LayoutElement>();
            for (int i = 0; i < rectTransform.childCount; i++)
            {
                RectTransform rect = rectTransform.GetChild(i) as RectTransform;
                if (rect == null || !rect.gameObject.activeInHierarchy)
                {
                    continue;
                }
                rect.GetComponents(ignorers);
                if (ignorers.Count == 0 || ignorers.Exists(e => !e.ignoreLayout))
                {
                    m_RectChildren.Add(rect);
                }
            }
            m_Tracker.Clear();
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        // Where the children start along an axis: after the padding, moved by the alignment within the space left over.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float availableSpace = axis == 0 ? rectTransform.rect.width : rectTransform.rect.height;
            float surplusSpace = availableSpace - requiredSpace;
            float alignmentOnAxis = axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + surplusSpace * alignmentOnAxis;
        }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        /// <summary>Places a child along an axis: pos from the parent's left (axis 0) or top (axis 1) edge, size long.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
            {
                return;
            }
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | (axis == 0
                ? DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.SizeDeltaX
                : DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.SizeDeltaY));

            // The engine's SetInsetAndSizeFromParentEdge, from the left or the top edge.
            float anchor = axis == 0 ? 0f : 1f;
            Vector2 anchorMin = rect.anchorMin;
            anchorMin[axis] = anchor;
            rect.anchorMin = anchorMin;
            Vector2 anchorMax = rect.anchorMax;
            anchorMax[axis] = anchor;
            rect.anchorMax = anchorMax;
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            Vector2 position = rect.anchoredPosition;
            position[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = position;
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            {
                return;
            }
            currentValue = newValue;
            SetDirty();
        }

        protected void SetDirty()
        {
            if (!IsActive())
            {
                return;
            }
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }
}
