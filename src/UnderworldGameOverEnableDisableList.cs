using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A component that stores references to GameObjects that must be enabled or disabled on game over
/// </summary>
public class UnderworldGameOverEnableDisableList : MonoBehaviour
{

    public GameObject[] enableList;
    public GameObject[] disableList;

    static UnderworldGameOverEnableDisableList instance = null;
    public static IEnumerable<GameObject> EnableList
    {
        // Yields an empty sequence while no instance is alive, so callers can always iterate.
        get { return (instance == null) ? Enumerable.Empty<GameObject>() : instance.enableList; }
    }
    public static IEnumerable<GameObject> DisableList
    {
        get { return (instance == null) ? Enumerable.Empty<GameObject>() : instance.disableList; }
    }

    void Awake()
    {
        // Only one instance is tracked, and a later Awake replaces an earlier one.
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
