// Part of the engine stand-in (replaces Unity): CanvasGroup: alpha, interactable and raycast blocking for a part of a UI.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private bool m_BlocksRaycasts = true;
        // Whether the groups above this one are left out of what it allows.
        [SerializeField]
        internal bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

    }
}
