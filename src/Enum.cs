/*
 * Lazily caches Enum.GetValues for T on first access and returns that same array afterward.
 */
using System;
using System.Collections.Generic;

public static class Enum<T>
{
    static T[] values = null; 

    public static IEnumerable<T> Values
    {
        get { return values ?? (values = (T[])Enum.GetValues(typeof(T))); }
    }
}
