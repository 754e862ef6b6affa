using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Asks the event system what UI the mouse pointer is over.
/// </summary>
public static class PointerChecker
{
    /// <summary>
    /// The component T on the topmost UI object under the pointer (or on one of its parents when
    /// searchParents is set); null when there is none or no event system.
    /// </summary>
    public static T GetComponentFromPointerOver<T>(bool searchParents) where T : Component
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null)
        {
            return null;
        }

        var pointerData = new PointerEventData(eventSystem);
        pointerData.position = Input.mousePosition;
        var results = new List<RaycastResult>();
        eventSystem.RaycastAll(pointerData, results);
        if (results.Count == 0 || results[0].gameObject == null)
        {
            return null;
        }

        GameObject top = results[0].gameObject;
        return searchParents ? top.GetComponentInParent<T>() : top.GetComponent<T>();
    }

    public static bool IsPointerOverComponent<T>(bool searchParents) where T : Component
    {
        return GetComponentFromPointerOver<T>(searchParents) != null;
    }
}
