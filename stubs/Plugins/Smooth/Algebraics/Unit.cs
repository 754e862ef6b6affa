// Stand-in for the Smooth.Foundations plugin (Smooth.Algebraics): the type with one value and no content.
namespace Smooth.Algebraics {
	public struct Unit {
	}
}
