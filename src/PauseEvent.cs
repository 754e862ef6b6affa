using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Component whose public methods can be wired to UI events, so scene objects can raise the shared
/// static pause and unpause events.
/// </summary>
public class PauseEvent : MonoBehaviour
{
    /// <summary>
    /// Delegate for both pause and unpause methods.
    /// </summary>
    public delegate void PauseDelegate();
    /// <summary>
    /// Pause event.
    /// </summary>
    public static PauseDelegate OnPause;
    /// <summary>
    /// Unpause event.
    /// </summary>
    public static PauseDelegate OnUnpause;

    public void RunOnPause()
    {
        // The null check skips the call when no listener is subscribed, which would otherwise
        // throw.
        if (OnPause != null)
        {
            OnPause();
        }
    }

    public void RunOnUnpause()
    {
        if (OnUnpause != null)
        {
            OnUnpause();
        }
    }
}
