// Part of the engine stand-in (replaces Unity): the event system: the current one, the selected object, and the objects the pointer is over.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;

        protected EventSystem() { }

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current
        {
            get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        /// <summary>Whether the pointer is over an object that the event system reaches: the last one the host clicked,
        /// until the host moves the mouse.</summary>
        public bool IsPointerOverGameObject()
        {
            return EngineHost.PointerOver != null;
        }

        /// <summary>The objects under the pointer, topmost first: nothing is drawn here, so only the one the pointer is over
        /// (the last one the host clicked, until the host moves the mouse).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject over = EngineHost.PointerOver;
            if (over != null)
            {
                raycastResults.Add(new RaycastResult { gameObject = over });
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            base.OnDisable();
        }
    }
}
