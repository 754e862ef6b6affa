using UnityEngine;

/// <summary>
/// Finds a scene singleton by the tag of its GameObject (each singleton class has a TAG constant).
/// </summary>
public static class Tag
{
    /// <summary>
    /// Null when no active GameObject has the tag or it has no such component.
    /// </summary>
    public static T GetComponent<T>(string tag) where T : Component
    {
        GameObject go = GameObject.FindWithTag(tag);
        return go != null ? go.GetComponent<T>() : null;
    }
}
