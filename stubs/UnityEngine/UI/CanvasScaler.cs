// Part of the engine stand-in (replaces Unity): CanvasScaler: the resolution a canvas's layout was made for.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        protected CanvasScaler() { }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }
}
