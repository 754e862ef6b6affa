// Part of the engine stand-in (replaces Unity): CanvasScaler: how much a canvas is scaled, and the resolution its layout was made for.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        protected float m_ScaleFactor = 1f;
        [SerializeField]
        protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        protected CanvasScaler() { }

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = Mathf.Max(0.01f, value); }
        }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }
}
