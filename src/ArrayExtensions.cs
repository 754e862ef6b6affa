/*
 * Picks a random element with integer Random.Range, whose upper bound is exclusive; the OrDefault
 * form returns default(T) for an empty array.
 */
using System;
using UnityEngine;

public static class ArrayExtensions
{
    public static T RandomElement<T>(this T[] source)
    {
        return source[UnityEngine.Random.Range(0, source.Length)];
    }

    public static T RandomElementOrDefault<T>(this T[] source)
    {
        return source.Length > 0
            ? source[UnityEngine.Random.Range(0, source.Length)]
            : default(T);
    }
}
