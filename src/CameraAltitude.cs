/// <summary>
/// Names the two camera altitude settings, High and Low, numbered 0 and 1.
/// </summary>
public enum CameraAltitude : int {
	High, Low,
}
