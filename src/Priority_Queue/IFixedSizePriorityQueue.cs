namespace Priority_Queue {
	/**
    * An extension of the IPriorityQueue interface which allows you to specify
    * the maximum number of nodes in a queue.  This hints the queue to allocate
    * enough space for the maximum number of nodes only once.
    *
    * Enqueue can only be called a maximum of MaxSize times for all of these queues. Additional calls
    * will result in an InvalidOperationException being thrown.
    */
	internal interface IFixedSizePriorityQueue<TItem, in TPriority> : IPriorityQueue<TItem, TPriority>
		where TPriority : System.IComparable<TPriority> {
		/**
        * Resize the queue so that it can accept more nodes.  All currently enqueued nodes are remain.
        * Attempting to decrease the queue size to a size too small to hold the existing nodes results in undefined behavior
        */
		void Resize(int maxNodes);

		/**
        * Returns the maximum number of items a queue can hold.  This is the argument passed to the constructor
        */
		int MaxSize {
			get;
		}
	}
}
