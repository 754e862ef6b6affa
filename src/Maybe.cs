using System;

/// <summary>
/// Makers of Maybe values. Maybe.Nothing converts to an empty Maybe of any type.
/// </summary>
public static class Maybe
{
    /// <summary>
    /// The type of Maybe.Nothing; it converts to an empty Maybe&lt;T&gt; of whatever type is wanted.
    /// </summary>
    public struct NothingValue { }

    public static NothingValue Nothing { get { return default(NothingValue); } }

    public static Maybe<T> Just<T>(T value)
    {
        var result = new Maybe<T>();
        result.Set(value);
        return result;
    }

    /// <summary>
    /// Nothing when the function throws or gives null (a destroyed Unity object counts as null).
    /// </summary>
    public static Maybe<T> Try<T>(Func<T> function)
    {
        T value;
        try
        {
            value = function();
        }
        catch (Exception)
        {
            return new Maybe<T>();
        }
        if (value is UnityEngine.Object unityObject ? unityObject == null : value == null)
        {
            return new Maybe<T>();
        }
        return Just(value);
    }
}
