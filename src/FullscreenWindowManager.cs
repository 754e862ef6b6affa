/*
 * Keeps a list of open fullscreen windows and holds the FullscreenWindowIsOpen tutorial flag set
 * while the list is non-empty, clearing it when the last window closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class FullscreenWindowManager : MonoBehaviour
{
    public bool IsAnyWindowOpen
    {
        get { return openWindows.Count > 0; }
    }

    private List<GameObject> openWindows = new List<GameObject>();

    public void OnWindowOpened(GameObject windowObject)
    {
        // A window reported open twice is stored once, so a single close removes it.
        if (!openWindows.Contains(windowObject))
        {
            openWindows.Add(windowObject);
        }

        if (IsAnyWindowOpen)
        {
            TutorialFlags.Set(TutorialFlags.Flag.FullscreenWindowIsOpen);
        }
    }

    public void OnWindowClosed(GameObject windowObject)
    {
        if (openWindows.Contains(windowObject))
        {
            openWindows.Remove(windowObject);
        }

        if (!IsAnyWindowOpen)
        {
            TutorialFlags.Clear(TutorialFlags.Flag.FullscreenWindowIsOpen);
        }
    }
}
