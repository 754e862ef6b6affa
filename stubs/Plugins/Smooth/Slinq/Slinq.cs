// Stand-in for the Smooth.Slinq plugin: a lazy query over a sequence.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Smooth.Slinq {
	/// <summary>
	/// Nothing is read from the source until the query is ended by All or ToList.
	/// </summary>
	public struct Slinq<T> {
		private readonly IEnumerable<T> source;

		internal Slinq(IEnumerable<T> source) {
			this.source = source;
		}

		public Slinq<U> Select<U>(Func<T, U> selector) {
			return new Slinq<U>(source.Select(selector));
		}

		/// <summary>
		/// A stable sort: elements that compare equal keep their earlier order.
		/// </summary>
		public Slinq<T> OrderBy(Comparison<T> comparison) {
			return new Slinq<T>(source.OrderBy(element => element, Comparer<T>.Create(comparison)));
		}

		public bool All(Func<T, bool> predicate) {
			return source.All(predicate);
		}

		public List<T> ToList() {
			return new List<T>(source);
		}
	}
}
