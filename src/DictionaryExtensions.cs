/*
 * Extension helpers for Dictionary: modify-or-insert by key, lookup returning Maybe, picking a
 * random pair through a pooled list, and adding a KeyValuePair directly.
 */
using System;
using System.Collections.Generic;
using Smooth.Algebraics;

public static class DictionaryExtensions {
    /// <summary>
    /// If the key exists, its value is replaced by func applied to the old value; otherwise
    /// defaultValue is inserted as is and func is not called. With {a:2}, AddOrModifyValue("a", 1,
    /// x =&gt; x + 1) gives 3, and a new key "b" gets 1.
    /// </summary>
    public static void AddOrModifyValue<TKey, TValue>(this Dictionary<TKey, TValue> source, TKey key, TValue defaultValue, Func<TValue, TValue> func) {
        var v       = default(TValue);
        var success = source.TryGetValue(key, out v);
        if (success) {
            source[key] = func(v);
        } else {
            source.Add(key, defaultValue);
        }
    }

    public static Maybe<TValue> Lookup<TKey, TValue>(this Dictionary<TKey, TValue> source, TKey key) {
        var v       = default(TValue);
        var success = source.TryGetValue(key, out v);


        return success ? Maybe.Just(v) : Maybe.Nothing;
    }


    public static KeyValuePair<TKey, TValue> GetRandom<TKey, TValue>(this Dictionary<TKey, TValue> source) {
        // Pairs are copied into a borrowed pooled list, which is released before returning; an
        // empty dictionary yields a default KeyValuePair.
        var list = Smooth.Pools.ListPool<KeyValuePair<TKey, TValue>>.Instance.Borrow();
        foreach (var pair in source) {
            list.Add(pair);
        }

        var result = list.Count > 0 ? list.RandomElement().Value : default(KeyValuePair<TKey, TValue>);
        Smooth.Pools.ListPool<KeyValuePair<TKey, TValue>>.Instance.Release(list);
        return result;
    }

    public static void Add<TKey, TValue>(this Dictionary<TKey, TValue> source, KeyValuePair<TKey, TValue> pair) {
        source.Add(pair.Key, pair.Value);
    }
}
