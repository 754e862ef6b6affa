using UnityEngine;

namespace Player
{
    /// <summary>
    /// What the underworld's camera faces, for the advisors' room: the engine stand-in draws
    /// nothing, so the room's own controls are put on screen here while the advisors are the
    /// screen, and taken off while the camera is at the chronicler's desk or on its way.
    /// </summary>
    public class AdvisorsView : MonoBehaviour
    {
        public GameObject controls;

        private void LateUpdate()
        {
            AncestorScreen screen = AncestorScreen.Instance;
            controls.SetActive(screen != null && screen.CurrentScreenMode == AncestorScreen.ScreenMode.Advisor && !screen.Transitioning);
        }
    }
}
