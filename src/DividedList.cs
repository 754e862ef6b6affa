/*
 * Stores items in a chain of inner lists, each holding at most divisor items, while presenting
 * them as one flat IList in order. The indexer and RemoveAt walk the inner lists, taking away each
 * list's count from the index until it falls inside one. Add fills the first inner list that has
 * room, and RemoveAt pulls items forward from later lists to refill the gap. Enumeration flattens
 * the lists in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// List that only contains Lists with a maximum Count.
/// </summary>
public class DividedList<T> : IList<T>
{
    /// <summary>
    /// Inner lists in flat order: every item of list i comes before every item of list i+1.
    /// </summary>
    List<List<T>> lists;
    int divisor;

    /// <param name="divisor">Maximum Count of contained Lists</param>
    public DividedList(int divisor)
    {
        lists = new List<List<T>>();
        this.divisor = divisor;
    }

    public T this[int index]
    {
        get
        {
            for (int i = 0; i < lists.Count; i++)
            {
                // For example, with divisor 2 and lists [[a,b],[c]], index 2 is not below 2, so it
                // becomes 0 in the second list and returns c.
                if (index < lists[i].Count)
                {
                    return lists[i][index];
                }
                else
                {
                    index -= lists[i].Count;
                }
            }

            // Reached when the index is at or past the total Count.
            throw new ArgumentOutOfRangeException();
        }
        set
        {
            for (int i = 0; i < lists.Count; i++)
            {
                if (index < lists[i].Count)
                {
                    lists[i][index] = value;
                    return;
                }
                else
                {
                    index -= lists[i].Count;
                }
            }

            throw new ArgumentOutOfRangeException();
        }
    }

    public int Count
    {
        get
        {
            // Sums the inner counts on each call, so the cost grows with the number of inner
            // lists.
            int ret = 0;
            for (int i = 0; i < lists.Count; i++)
            {
                ret += lists[i].Count;
            }
            return ret;
        }
    }

    public int ListCount
    {
        get { return lists.Count; }
    }

    public List<T> ListAt(int index)
    {
        return lists[index];
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    public void Add(T item)
    {
        for (int i = 0; i < lists.Count; i++)
        {
            // The first inner list below divisor gets the item, so a slot freed earlier is
            // refilled before any later list grows.
            if (lists[i].Count < divisor)
            {
                lists[i].Add(item);
                return;
            }
        }
        List<T> newList = new List<T>();
        newList.Add(item);
        lists.Add(newList);
    }

    public void Clear()
    {
        lists.Clear();
    }

    public bool Contains(T item)
    {
        for (int i = 0; i < lists.Count; i++)
        {
            if (lists[i].Contains(item))
            {
                return true;
            }
        }
        return false;
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        throw new NotImplementedException();
    }

    public IEnumerator<T> GetEnumerator()
    {
        // SelectMany walks the inner lists in order, giving the same order the indexer uses.
        return lists.SelectMany(l => l).GetEnumerator();
    }

    public int IndexOf(T item)
    {
        throw new NotImplementedException();
    }

    public void Insert(int index, T item)
    {
        throw new NotImplementedException();
    }

    public bool Remove(T item)
    {
        throw new NotImplementedException();
    }

    public void RemoveAt(int index)
    {
        for (int i = 0; i < lists.Count; i++)
        {
            if (index < lists[i].Count)
            {
                lists[i].RemoveAt(index);
                // Moves to the list after the one that lost an item before shifting items forward.
                i++;
                for (; i < lists.Count; i++)
                {
                    if (lists[i].Count > 0)
                    {
                        // For example, RemoveAt(0) on [[a,b],[c]] gives [[b],[c]], then c moves
                        // back, leaving [[b,c],[]]; an emptied inner list stays in the chain.
                        lists[i - 1].Add(lists[i][0]);
                        lists[i].RemoveAt(0);
                    }
                }
                return;
            }
            else
            {
                index -= lists[i].Count;
            }
        }

        throw new ArgumentOutOfRangeException();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    public string Show()
    {
        return lists.Select((List<T> l) => l.Show()).Show<string>();
    }
}
