// Stand-in for the Smooth.Foundations plugin (Smooth.Pools): the shared pool of queues.
using System.Collections.Generic;

namespace Smooth.Pools {
	/// <summary>
	/// Queues are cleared as they are released.
	/// </summary>
	public class QueuePool<T> : Pool<Queue<T>> {
		public static readonly QueuePool<T> Instance = new QueuePool<T>();

		private QueuePool() : base(() => new Queue<T>(), queue => queue.Clear()) { }
	}
}
