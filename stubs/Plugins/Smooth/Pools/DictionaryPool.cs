// Stand-in for the Smooth.Foundations plugin (Smooth.Pools): the shared pool of dictionaries.
using System.Collections.Generic;

namespace Smooth.Pools {
	/// <summary>
	/// Dictionaries are cleared as they are released.
	/// </summary>
	public class DictionaryPool<TKey, TValue> : Pool<Dictionary<TKey, TValue>> {
		public static readonly DictionaryPool<TKey, TValue> Instance = new DictionaryPool<TKey, TValue>();

		private DictionaryPool() : base(() => new Dictionary<TKey, TValue>(), dictionary => dictionary.Clear()) { }
	}
}
