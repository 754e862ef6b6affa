/*
 * Exposes the current and maximum time units of an action performer.
 */
namespace Sylatro {
	public interface IActionPerformer {
		int GetMaxTimeUnits { get; }
		int TimeUnits { get; }
	}
}
