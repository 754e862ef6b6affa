/// <summary>
/// Contract for any object that exposes a TimeUnitUpdate callback with no arguments.
/// </summary>
public interface ITimeUnitUpdate {
	void TimeUnitUpdate();
}
