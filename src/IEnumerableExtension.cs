using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Algebraics;
using Smooth.Pools;
using Smooth.Collections;
using UnityEngine;

public static class IEnumerableExtension {
    /// <summary>
    /// Lazy: nothing is logged until the result is enumerated, and it is logged again on every
    /// enumeration.
    /// </summary>
    public static IEnumerable<T> Log<T>(this IEnumerable<T> source) {
        return source.Do(t => Debug.Log(t));
    }

    /// <summary>
    /// onNext runs as each element is pulled, so side effects repeat on each enumeration and never
    /// happen if the result is not read.
    /// </summary>
    public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> onNext) {
        return source.Select(t => {
                                 onNext(t);
                                 return t;
                             });
    }


    public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
        return source.Where(t => !predicate(t));
    }


    // Zip function with implicit tupling
    public static IEnumerable<Smooth.Algebraics.Tuple<T1, T2>> Zip<T1, T2>(this IEnumerable<T1> source, IEnumerable<T2> other) {
        return source.Zip(other, Smooth.Algebraics.Tuple.Create);
    }


    /// <summary>
    /// Stops as soon as either sequence runs out; both enumerators are disposed when iteration ends
    /// or is abandoned.
    /// </summary>
    public static IEnumerable<TResult> Zip<T1, T2, TResult>(this IEnumerable<T1> source, IEnumerable<T2> other, Func<T1, T2, TResult> zipper) {
        using (var e1 = source.GetEnumerator()) {
            using (var e2 = other.GetEnumerator()) {
                while (e1.MoveNext() && e2.MoveNext()) {
                    yield return zipper(e1.Current, e2.Current);
                }
            }
        }
    }


    /// <summary>
    /// Three-way version; the output is as long as the shortest input.
    /// </summary>
    public static IEnumerable<TResult> Zip<T1, T2, T3, TResult>(this IEnumerable<T1> source, IEnumerable<T2> other1,
                                                                IEnumerable<T3> other2, Func<T1, T2, T3, TResult> zipper) {
        using (var e1 = source.GetEnumerator()) {
            using (var e2 = other1.GetEnumerator()) {
                using (var e3 = other2.GetEnumerator()) {
                    while (e1.MoveNext() && e2.MoveNext() && e3.MoveNext()) {
                        yield return zipper(e1.Current, e2.Current, e3.Current);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Starts from default(TAccumulate) and does not yield it: summing {1,2,3} gives 1, 3, 6.
    /// </summary>
    public static IEnumerable<TAccumulate> Scan<TSource, TAccumulate>(this IEnumerable<TSource> source,
                                                                      Func<TAccumulate, TSource, TAccumulate> func) {
        var state = default(TAccumulate);
        foreach (var item in source) {
            state = func(state, item);
            yield return state;
        }
    }

    /// <summary>
    /// Yields the seed first, so the output is one longer than the input: seed 0 summing {1,2,3}
    /// gives 0, 1, 3, 6.
    /// </summary>
    public static IEnumerable<TAccumulate> Scan<TSource, TAccumulate>(this IEnumerable<TSource> source, TAccumulate seed,
                                                                      Func<TAccumulate, TSource, TAccumulate> func) {
        var state = seed;
        yield return state;
        foreach (var item in source) {
            state = func(state, item);
            yield return state;
        }
    }

    /// <summary>
    /// Drops the first element; empty or one-element input yields nothing.
    /// </summary>
    public static IEnumerable<TSource> Tail<TSource>(this IEnumerable<TSource> source) {
        var isFirst = true;
        foreach (var item in source) {
            if (!isFirst) {
                yield return item;
            }
            isFirst = false;
        }
    }

    /// <summary>
    /// The separator goes only between elements: {a,b,c} gives a, s, b, s, c; an empty source stays
    /// empty.
    /// </summary>
    public static IEnumerable<T> Intersperse<T>(this IEnumerable<T> source, T separator) {
        var first = true;
        foreach (var item in source) {
            if (!first) {
                yield return separator;
            }
            first = false;
            yield return item;
        }
    }


    /// <summary>
    /// Stops at the first match, so later elements are never enumerated.
    /// </summary>
    public static Maybe<T> Find<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
        foreach (var item in source) {
            if (predicate(item)) {
                return Maybe.Just(item);
            }
        }
        return Maybe.Nothing;
    }

    public static Maybe<T> FindLast<T>(this IEnumerable<T> source) {
        return source.Count() > 0 ? Maybe.Just(source.Last()) : Maybe.Nothing;
    }


    public static IEnumerable<T> FilterMaybe<T>(this IEnumerable<Maybe<T>> source) {
        return source.Where(x => x.HasValue).Select(x => x.Value);
    }

    // Fisher-yates shuffle
    public static IEnumerable<T> ShuffleEnumerable<T>(this IEnumerable<T> source) {
        // Each step picks j in [i, Count), yields it, then moves buffer[i] into slot j so the
        // unpicked items stay in [i+1, Count). Slot i is never read again, so it is not written.
        var buffer = ListPool<T>.Instance.Borrow();
        buffer.AddRange(source);
        for (int i = 0; i < buffer.Count; ++i) {
            var j = UnityEngine.Random.Range(i, buffer.Count);
            yield return buffer[j];
            buffer[j] = buffer[i];
        }
        ListPool<T>.Instance.Release(buffer);
    }


    /// <summary>
    /// One pooled list is cleared and refilled for every tile, so each yielded list is valid only
    /// until the next element is pulled; copy it to keep it. All tiles are taken to be on the first
    /// tile's island.
    /// </summary>
    public static IEnumerable<Smooth.Algebraics.Tuple<Tile, List<Tile>>> FilledCircles(this IEnumerable<Tile> tiles, int radius) {
        if (tiles.Count() > 0) {
            var area   = ListPool<Tile>.Instance.Borrow();
            var island = tiles.First().island;
            foreach (var tile in tiles) {
                area.Clear();
                island.GetFilledCircle(area, tile.x, tile.y, radius);
                yield return Smooth.Algebraics.Tuple.Create(tile, area);
            }
            ListPool<Tile>.Instance.Release(area);
        }
    }


    // Useful extensions
    // C# LINQ sucks nuts with classic FP tools,
    // such as Zip, Aggregate, Scan, Group, and many more.
    // These extensions helps fill some of them in.

    public static IEnumerable<TResult> Select2<TSource, TResult>(this IEnumerable<TSource> source,
                                                                 Func<TSource, TSource, TResult> selector) {
        // Consecutive pairs: {1,2,3,4} gives f(1,2), f(2,3), f(3,4). The source is enumerated
        // twice.
        return source.Zip(source.Skip(1), selector);
    }

    public static IEnumerable<TResult> Select3<TSource, TResult>(this IEnumerable<TSource> source,
                                                                 Func<TSource, TSource, TSource, TResult> selector) {
        // Sliding window of three: {1,2,3,4} gives f(1,2,3), f(2,3,4).
        return source.Zip(source.Skip(1), source.Skip(2), selector);
    }


    /// <summary>
    /// Holds count items back in a queue, so the last count are never yielded: {1,2,3,4} with count
    /// 2 gives 1, 2.
    /// </summary>
    public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source, int count) {
        var e   = source.GetEnumerator();
        var que = new Queue<T>(count + 1);
        while (e.MoveNext()) {
            que.Enqueue(e.Current);
            if (que.Count > count)
                yield return que.Dequeue();
        }
    }


    /// <summary>
    /// Every group shares one enumerator, so groups must be read fully and in order: {1,2,3,4,5}
    /// with size 2 gives {1,2}, {3,4}, {5}.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> Group<T>(this IEnumerable<T> source, int size) {
        var e = source.GetEnumerator();
        while (e.MoveNext()) {
            yield return e.Repeat(size);
        }
    }

    /// <summary>
    /// Chunks overlap by one, each starting on the element the previous one ended on: {1,2,3,4,5}
    /// with size 3 gives {1,2,3}, {3,4,5}. The source is counted first, so it is enumerated twice.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> Chain<T>(this IEnumerable<T> source, int bufferSize) {
        var e     = source.GetEnumerator();
        var index = 0;
        var count = source.Count();
        if (!e.MoveNext())
            yield break;
        do {
            index += bufferSize - 1;
            yield return e.ChainRepeat(bufferSize);
        } while (index < count - 1);
    }

    /// <summary>
    /// Yields Current, then advances at most n-1 times, leaving the enumerator on the group's last
    /// item.
    /// </summary>
    static IEnumerable<T> Repeat<T>(this IEnumerator<T> e, int n) {
        int i = 0;
        do {
            yield return e.Current;
        } while (++i < n && e.MoveNext());
    }

    /// <summary>
    /// Also leaves the enumerator on its last item, but the caller does not advance before the next
    /// chunk, so that item is repeated.
    /// </summary>
    static IEnumerable<T> ChainRepeat<T>(this IEnumerator<T> e, int n) {
        var i = 0;
        while (true) {
            yield return e.Current;
            if (++i >= n)
                break;
            if (!e.MoveNext())
                break;
        }
    }


    // Same as .Count() == 0
    public static bool IsEmpty<T>(this IEnumerable<T> source) {
        // Any stops at the first element, whereas Count walks the whole source.
        return !source.Any();
    }


    /// <summary>
    /// onCompleted runs only after the reader has pulled every element; stopping early skips it.
    /// </summary>
    public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> onNext, Action onCompleted) {
        var e = source.GetEnumerator();
        while (e.MoveNext()) {
            onNext(e.Current);
            yield return e.Current;
        }
        onCompleted();
    }

    // Generator that generates a sequence of ints starting with 'start',
    // and proceeds by incrementing the value by one.
    public static IEnumerable<int> Sequence(this int start) {
        return Sequence(start, start + 1);
    }

    // Generator that generates a sequence of ints.
    // It picks the first two in the sequence, and then proceeds by taking the
    // difference between them as the interval.
    public static IEnumerable<int> Sequence(int first, int second) {
        // Infinite, so bound it with Take or TakeWhile: Sequence(2, 5) gives 2, 5, 8, 11, ...
        var interval = second - first;
        var state    = first;
        while (true) {
            yield return state;
            state += interval;
        }
    }

    // This is a generator that iterates continuously
    // For every iteration, a state paramater is maintained.
    // This parameter contains the current state of the iterator.
    public static IEnumerable<TSource> Iterate<TSource>(this TSource start, Func<TSource, TSource> step) {
        // Infinite; step is called lazily, once for each element pulled after the first.
        var current = start;
        while (true) {
            yield return current;
            current = step(current);
        }
    }

    // Generates an infinite sequence of items,
    // where all of them are the same
    public static IEnumerable<T> Repeat<T>(T value) {
        // Infinite; bound it with Take.
        while (true) {
            yield return value;
        }
    }


    // Calls the action on all elements in this IEnumerable
    public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action) {
        foreach (var item in source) {
            action(item);
        }
    }


    // Returns the indices of a collection of values
    public static IEnumerable<int> GetIndicesAsEnumerable<T>(this IEnumerable<T> source) {
        // Yields 0 to n-1 for an n-element source.
        int index = 0;
        foreach (var item in source) {
            yield return index++;
        }
    }

    // Filters out options containing no values
    public static IEnumerable<TSource> CatOptions<TSource>(this IEnumerable<Option<TSource>> source) {
        return source.Where(o => o.isSome).Select(o => o.value);
    }


    // Given a collection of value of type TSource, return a collection of tuples containing pairs of all
    // values that occur after a value has occured in the collection:
    //
    // new []{ 1, 2, 3, 4 } produces the collection
    // [{ 1, 2 }, { 1, 3 }, { 1, 4 }, { 2, 3 }, { 2, 4 }, { 3, 4 }]
    public static IEnumerable<Smooth.Algebraics.Tuple<TSource, TSource>> ZipSelf<TSource>(this IEnumerable<TSource> source) {
        // Skip(i + 1) re-enumerates the source for every element, so work is quadratic and the
        // source must give the same order each time.
        return source
            .SelectMany((x, i) => source
                .Skip(i + 1)
                .Select(y => Smooth.Algebraics.Tuple.Create(x, y)));
    }

    // Concatenates a set of strings into one big string.
    // For some delightful reason, IEnumerable<string> does not provide a concatentation operator,
    // which makes working with word lookups a lot less fun than it could be.
    public static string Concat(this IEnumerable<string> source) {
        // Each step builds a new string, so cost grows quadratically with total length; empty
        // input gives an empty string.
        return source.Aggregate(string.Empty, (acc, str) => acc + str);
    }

    // Given a collection of values, return a random element from that collection.
    // Made specifically to work with word lookup, which generates a collection of fractured words.
    public static TSource RandomOrDefault<TSource>(this IEnumerable<TSource> source) {
        // Only the first element of the shuffle is pulled; empty input gives default(TSource).
        return source.ShuffleEnumerable().FirstOrDefault();
    }


    // Given a collection, return some if it contains elements, return none if not
    public static Option<IEnumerable<TSource>> WithElements<TSource>(this IEnumerable<TSource> source) {
        // The loop only tests for a first element; the original source is returned and will be
        // enumerated again by the caller.
        foreach (var item in source) {
            return Option.Some(source);
        }

        return Option<IEnumerable<TSource>>.None;
    }


    // Turns a single value into an IEnumerable containing just that value
    public static IEnumerable<T> Singleton<T>(T value) {
        yield return value;
    }


    // Given a source and a (reference-comparable) value, find the index of that value, 
    // return Some(index) if the value exists, return None if not.
    public static Option<int> IndexOf<TSource>(this IEnumerable<TSource> source, TSource value) {
        // Compares with value.Equals, so value must not be null, and types that override Equals
        // match by value.
        int i = 0;
        foreach (var item in source) {
            if (value.Equals(item)) {
                return Option.Some(i);
            }
            i++;
        }

        return Option<int>.None;
    }

    // Shows the element of a collection as a string
    public static string Show<T>(this IEnumerable<T> enumerable) {
        // Elements must be non-null for ToString: {1,2,3} shows as [1, 2, 3].
        return string.Format("[{0}]", enumerable.Select(x => x.ToString()).Intersperse(", ").Concat());
    }


    // Given a collection of integers, return the average of those integers.
    // This function will return 0 if the source is empty.
    public static int Average(this IEnumerable<int> values) {
        var c = 0;
        var t = 0;
        foreach (var v in values) {
            c++;
            t += v;
        }
        // Integer division truncates toward zero: {1,2} gives 1, and {-1,-2} gives -1.
        return c == 0 ? 0 : t / c;
    }


    // Yields the elements of the source, then the elements produced by the continuation
    // applied to the last element of the source, or to the default value if the source is empty.
    public static IEnumerable<TSource> ContinueWith<TSource>(this IEnumerable<TSource> source, TSource defaultValue,
                                                             Func<TSource, IEnumerable<TSource>> continuation) {
        var lastElement = default(TSource);
        var anyElements = false;

        foreach (var element in source) {
            yield return element;
            lastElement = element;
            anyElements = true;
        }

        // The continuation is called only once the source is exhausted, and only if the reader
        // keeps pulling.
        if (anyElements) {
            foreach (var element in continuation(lastElement)) {
                yield return element;
            }
        } else {
            foreach (var element in continuation(defaultValue)) {
                yield return element;
            }
        }
    }


    // Yields the elements of the source, then the elements produced by the continuation
    // applied to Some(last element) of the source, or to None if the source is empty.
    public static IEnumerable<TSource> ContinueWith<TSource>(this IEnumerable<TSource> source,
                                                             Func<Option<TSource>, IEnumerable<TSource>> continuation) {
        var lastElement = default(TSource);
        var anyElements = false;

        foreach (var element in source) {
            yield return element;
            lastElement = element;
            anyElements = true;
        }
        foreach (var element in continuation(anyElements ? Option.Some(lastElement) : Option<TSource>.None)) {
            yield return element;
        }
    }
}
