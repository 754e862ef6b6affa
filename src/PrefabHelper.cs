using UnityEngine;

/// <summary>
/// Spawns prefab instances, either of a component's prefab (giving the copy's component) or of a
/// GameObject prefab (giving the named component of the copy).
/// </summary>
public static class PrefabHelper
{
    public static T Spawn<T>(T prefab) where T : Object
    {
        return Object.Instantiate(prefab);
    }

    public static T Spawn<T>(T prefab, Transform parent) where T : Object
    {
        return Object.Instantiate(prefab, parent);
    }

    public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
        return Object.Instantiate(prefab, position, rotation, parent);
    }

    public static T Spawn<T>(GameObject prefab) where T : Component
    {
        return Object.Instantiate(prefab).GetComponent<T>();
    }

    public static T Spawn<T>(GameObject prefab, Transform parent) where T : Component
    {
        return Object.Instantiate(prefab, parent).GetComponent<T>();
    }

    public static T Spawn<T>(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent) where T : Component
    {
        return Object.Instantiate(prefab, position, rotation, parent).GetComponent<T>();
    }
}
