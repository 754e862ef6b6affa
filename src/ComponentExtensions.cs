/*
 * Wraps GetComponent in a Maybe, giving Nothing when no component of type T is found.
 */
using UnityEngine;

public static class ComponentExtensions
{
    public static Maybe<T> FindComponent<T>(this Component source) where T : Component
    {
        var result = source.GetComponent<T>();
        return result == null ? Maybe.Nothing : Maybe.Just(result);
    }
}
