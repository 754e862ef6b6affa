// Stand-in for the Smooth.Foundations plugin (Smooth.Pools): the shared pool of string builders.
using System.Text;

namespace Smooth.Pools {
	/// <summary>
	/// Builders are emptied as they are released.
	/// </summary>
	public class StringBuilderPool : Pool<StringBuilder> {
		public static readonly StringBuilderPool Instance = new StringBuilderPool();

		private StringBuilderPool() : base(() => new StringBuilder(), builder => builder.Length = 0) { }
	}
}
