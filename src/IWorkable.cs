/// <summary>
/// Exposes the available work time and lets a caller reserve up to a maximum.
/// </summary>
public interface IWorkable {
	int availableWorkTime { get; }
	int ReserveWorkTime(int maxTime);
}
