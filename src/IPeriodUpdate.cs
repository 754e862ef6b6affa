/// <summary>
/// Contract for any object that exposes a PeriodUpdate callback with no arguments.
/// </summary>
public interface IPeriodUpdate {
	void PeriodUpdate();
}
