/*
 * Enumerates comparer kinds and event kinds for registering, finding and defaulting comparers.
 */
namespace Smooth.Compare {
	public enum ComparerType {
		None,
		Comparer,
		EqualityComparer
	}

	public enum EventType {
		None,
		Registered,
		AlreadyRegistered,
		FindRegistered,
		FindUnregistered,
		EfficientDefault,
		InefficientDefault,
		InvalidDefault,
		CustomJit,
		FactoryJit,
	}
}
