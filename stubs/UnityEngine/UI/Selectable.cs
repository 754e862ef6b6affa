// Part of the engine stand-in (replaces Unity): Selectable, the base of the UI controls: interactable state and colors.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1,
            SpriteSwap = 2,
            Animation = 3
        }

        [SerializeField]
        private Transition m_Transition = Transition.ColorTint;
        [SerializeField]
        private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private Graphic m_TargetGraphic;

        protected Selectable() { }

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image
        {
            get { return m_TargetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        /// <summary>Interactable, and no enabled CanvasGroup above it (up to one that ignores its parents) forbids it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            List<CanvasGroup> groups = new List<CanvasGroup>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                t.GetComponents(groups);
                foreach (CanvasGroup group in groups)
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.m_IgnoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        /// <summary>Makes this the event system's selected object.</summary>
        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        // The pointer entering or leaving changes the look of a control (its transition); nothing is drawn here.
        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }
    }
}
