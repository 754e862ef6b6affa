using System.Collections.Generic;

/// <summary>
/// One place through which the game makes its objects, arrays and lists.
/// </summary>
public static class Memory
{
    public static T New<T>() where T : new()
    {
        return new T();
    }

    public static T[] NewArray<T>(int length)
    {
        return new T[length];
    }

    /// <summary>
    /// A new array holding the given items.
    /// </summary>
    public static T[] NewArray<T>(params T[] items)
    {
        var result = new T[items.Length];
        System.Array.Copy(items, result, items.Length);
        return result;
    }

    public static List<T> NewList<T>(int capacity)
    {
        return new List<T>(capacity);
    }
}
