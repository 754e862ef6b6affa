/*
 * Extends the UI Button with three extra serialized events: hover, hover-exit and flash. Each
 * fires only while the button is active and interactable. Pointer enter and exit run the base
 * button's handling first and then the matching event. Flash is raised only by callers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI {
    public class Button : UnityEngine.UI.Button {
        [SerializeField]
        private UnityEvent m_OnHover = new UnityEvent();

        [SerializeField]
        private UnityEvent m_OnHoverExit = new UnityEvent();

        [SerializeField]
        private UnityEvent m_OnFlash = new UnityEvent();

        protected Button()
        {}

        protected override void Awake()
        {
            base.Awake();
        }

        public UnityEvent onHover {
            get { return m_OnHover; }
            set { m_OnHover = value; }
        }

        public UnityEvent onFlash {
            get { return m_OnFlash; }
            set { m_OnFlash = value; }
        }

        public UnityEvent onHoverExit {
            get { return m_OnHoverExit; }
            set { m_OnHoverExit = value; }
        }



        public void Flash() {
            // An inactive or non-interactable button ignores Flash, the same check used by the
            // hover events.
            if (!IsActive() || !IsInteractable())
                return;

            m_OnFlash.Invoke();
        }

        private void Hover()
        {
            if (!IsActive() || !IsInteractable())
                return;

            m_OnHover.Invoke();
        }

        private void HoverExit() {
            if (!IsActive() || !IsInteractable())
                return;

            m_OnHoverExit.Invoke();
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            // The base call keeps the normal highlight transition running before the custom event
            // fires.
            base.OnPointerEnter(eventData);
            Hover();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            HoverExit();
        }
    }
}
