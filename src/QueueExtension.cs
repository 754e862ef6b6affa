/*
 * Enqueues each element of a sequence onto a queue, in enumeration order.
 */
using System.Collections.Generic;

using UnityEngine;

public static class QueueExtension
{

	public static void Enqueue<T>(this Queue<T> queue, IEnumerable<T> list)
	{
		foreach (T obj in list)
			queue.Enqueue(obj);
	}

}
