/*
 * Generic priority queue contract whose priorities must be comparable, offering enqueue, dequeue,
 * peeking through First, removal, reprioritizing in place and enumeration.
 */
using System.Collections.Generic;

namespace Priority_Queue {
	public interface IPriorityQueue<TItem, in TPriority> : IEnumerable<TItem>
		where TPriority : System.IComparable<TPriority> {
		void Enqueue (TItem node, TPriority priority);
		TItem Dequeue ();
		void Clear ();
		bool Contains (TItem node);
		void Remove (TItem node);
		void UpdatePriority (TItem node, TPriority priority);
		TItem First {
			get;
		}
		int Count {
			get;
		}
	}
}
