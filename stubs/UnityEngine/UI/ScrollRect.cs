// Part of the engine stand-in (replaces Unity): ScrollRect: holds how far its content is scrolled; onValueChanged tells of each change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        // Where the content is scrolled to, from (0, 0) at the bottom left to (1, 1) at the top right; it starts at the top.
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        protected ScrollRect() { }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, value)); }
        }

        private void SetNormalizedPosition(Vector2 position)
        {
            if (m_NormalizedPosition != position)
            {
                m_NormalizedPosition = position;
                m_OnValueChanged.Invoke(m_NormalizedPosition);
            }
        }
    }
}
