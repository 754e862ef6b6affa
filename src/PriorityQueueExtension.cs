/*
 * Shifts a queued node's priority by deltaPriority through UpdatePriority, so the queue reorders
 * it.
 */
using Priority_Queue;

public static class PriorityQueueExtension
{
	public static void AddPriority<T>(this FastPriorityQueue<T> prioQueue, T item, float deltaPriority) where T : FastPriorityQueueNode
	{
		prioQueue.UpdatePriority(item, item.Priority + deltaPriority);
	}

}
