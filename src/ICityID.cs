/// <summary>
/// Exposes a city index and an event whose handlers receive a new index.
/// </summary>
public interface ICityID {
	int cityID { get; }
	event NewCityEvent cityIndexChanged;
}
