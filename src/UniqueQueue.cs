using System.Collections.Generic;

/// <summary>
/// A queue in which each item waits once: queuing an item that is already waiting does nothing.
/// </summary>
public class UniqueQueue<T>
{
    private readonly Queue<T> queue;
    private readonly HashSet<T> queued;

    public UniqueQueue(int capacity)
    {
        queue = new Queue<T>(capacity);
        queued = new HashSet<T>();
    }

    public int Count { get { return queue.Count; } }

    public void Enqueue(T item)
    {
        if (queued.Add(item))
        {
            queue.Enqueue(item);
        }
    }

    public T Dequeue()
    {
        T item = queue.Dequeue();
        queued.Remove(item);
        return item;
    }
}
