using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list in which each item appears once: adding an item it already holds does nothing.
/// </summary>
public class UniqueList<T> : IEnumerable<T>
{
    private readonly List<T> items;
    private readonly HashSet<T> contained;

    public UniqueList(int capacity)
    {
        items = new List<T>(capacity);
        contained = new HashSet<T>();
    }

    public void Add(T item)
    {
        if (contained.Add(item))
        {
            items.Add(item);
        }
    }

    public void RemoveAll(Predicate<T> match)
    {
        items.RemoveAll(item => match(item) && contained.Remove(item));
    }

    public void Clear()
    {
        items.Clear();
        contained.Clear();
    }

    public IEnumerator<T> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
