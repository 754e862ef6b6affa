using System.Collections.Generic;
using Smooth.Algebraics;

public static class IListExtensions
{
    /// <summary>
    /// A random element, or None for an empty list.
    /// </summary>
    public static Option<T> Random<T>(this IList<T> list)
    {
        return list.Count == 0 ? Option<T>.None : Option.Some(list[UnityEngine.Random.Range(0, list.Count)]);
    }
}
