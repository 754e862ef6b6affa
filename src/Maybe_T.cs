using System;
using System.Collections.Generic;

/// <summary>
/// A value that may be missing. It is a reference that Set and Clear change in place, so a Maybe
/// handed out by a property is the owner's own. Equality compares contents.
/// </summary>
public class Maybe<T>
{
    private T value;

    public bool HasValue { get; private set; }

    /// <summary>
    /// The held value; default(T) when there is none.
    /// </summary>
    public T Value { get { return value; } }

    /// <summary>
    /// A new empty Maybe on every read, since a Maybe can be changed in place.
    /// </summary>
    public static Maybe<T> Nothing { get { return new Maybe<T>(); } }

    public void Set(T newValue)
    {
        value = newValue;
        HasValue = true;
    }

    public void Clear()
    {
        value = default(T);
        HasValue = false;
    }

    public Maybe<TResult> Select<TResult>(Func<T, TResult> selector)
    {
        return HasValue ? Maybe.Just(selector(value)) : new Maybe<TResult>();
    }

    public T FromMaybe(T defaultValue)
    {
        return HasValue ? value : defaultValue;
    }

    public T FromMaybe(Func<T> defaultValue)
    {
        return HasValue ? value : defaultValue();
    }

    public T Otherwise(T defaultValue)
    {
        return FromMaybe(defaultValue);
    }

    public void Do(Action<T> onJust)
    {
        if (HasValue)
        {
            onJust(value);
        }
    }

    public void Do(Action onNothing, Action<T> onJust)
    {
        if (HasValue)
        {
            onJust(value);
        }
        else
        {
            onNothing();
        }
    }

    public static implicit operator Maybe<T>(Maybe.NothingValue nothing)
    {
        return new Maybe<T>();
    }

    /// <summary>
    /// A plain value is Just that value, so a Maybe compares equal to the value it holds.
    /// </summary>
    public static implicit operator Maybe<T>(T justValue)
    {
        return Maybe.Just(justValue);
    }

    public static bool operator ==(Maybe<T> a, Maybe<T> b)
    {
        bool aHas = !ReferenceEquals(a, null) && a.HasValue;
        bool bHas = !ReferenceEquals(b, null) && b.HasValue;
        if (!aHas || !bHas)
        {
            return aHas == bHas;
        }
        return EqualityComparer<T>.Default.Equals(a.value, b.value);
    }

    public static bool operator !=(Maybe<T> a, Maybe<T> b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        var other = obj as Maybe<T>;
        return !ReferenceEquals(other, null) && this == other;
    }

    public override int GetHashCode()
    {
        return HasValue ? EqualityComparer<T>.Default.GetHashCode(value) : 0;
    }

    public override string ToString()
    {
        return HasValue ? string.Format("Just({0})", value) : "Nothing";
    }
}
