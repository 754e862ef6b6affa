/*
 * Pass-through logging helpers: each writes the value, or a selector's projection of it, to the
 * Unity console at info, warning or error level, then returns the original value so the call can
 * sit inside an expression chain.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class GenericExtensions {
    public static T Log<T>(this T source) {
        return source.Log(s => s);
    }


    /// <summary>
    /// The selector's result is used only for the message; source is returned unchanged.
    /// </summary>
    public static TSource Log<TSource, TLog>(this TSource source, Func<TSource, TLog> selector) {
        Debug.Log(selector(source));
        return source;
    }


    public static T LogWarning<T>(this T source) {
        return source.LogWarning(s => s);
    }


    public static TSource LogWarning<TSource, TLog>(this TSource source, Func<TSource, TLog> selector) {
        Debug.LogWarning(selector(source));
        return source;
    }


    public static T LogError<T>(this T source) {
        return source.LogError(s => s);
    }


    public static TSource LogError<TSource, TLog>(this TSource source, Func<TSource, TLog> selector) {
        Debug.LogError(selector(source));
        return source;
    }
}
