/// <summary>
/// Delegate type for handlers that receive a new city index.
/// </summary>
public delegate void NewCityEvent(int newIndex);
