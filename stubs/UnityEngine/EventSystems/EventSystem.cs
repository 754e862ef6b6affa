// Part of the engine stand-in (replaces Unity): the event system: the current one, and whether the pointer is over an object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        protected EventSystem() { }

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current
        {
            get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
        }

        /// <summary>Whether the pointer is over an object that the event system reaches: the last one the host clicked,
        /// until the host moves the mouse.</summary>
        public bool IsPointerOverGameObject()
        {
            return EngineHost.PointerOver != null;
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
