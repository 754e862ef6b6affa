// Stand-in for the Smooth.Slinq plugin: starts a query.
using System.Collections.Generic;

namespace Smooth.Slinq {
	public static class Slinqable {
		public static Slinq<T> Slinq<T>(this IEnumerable<T> source) {
			return new Slinq<T>(source);
		}
	}
}
