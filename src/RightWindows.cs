using UnityEngine;

/// <summary>
/// The windows that share the right side of the screen (follower, simple follower, select, faith
/// and diplomacy popups); only one of them shows at a time. Each window tells this as it opens, and
/// the others close through their EscapeMenuItem, which sits on the window's own GameObject.
/// </summary>
public class RightWindows : MonoBehaviour
{
    [SerializeField]
    private EscapeMenuItem[] windows;

    private EscapeMenuItem current;

    public void OnRightWindowOpened()
    {
        // The window just opened is the shown one that isn't the current one; when none is, the
        // current window was opened again.
        EscapeMenuItem opened = current;
        foreach (EscapeMenuItem window in windows)
        {
            if (window != current && window.gameObject.activeInHierarchy)
                opened = window;
        }

        foreach (EscapeMenuItem window in windows)
        {
            if (window != opened && (window.isOpen || window.gameObject.activeInHierarchy))
                window.Close();
        }
        current = opened;
    }
}
