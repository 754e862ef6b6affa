/// <summary>
/// Holds the string names of three camera axes: zoom and two rotate-drag axes.
/// </summary>
public static class AxisAction {
	public const string
		CameraZoom = "CameraZoom",
		CameraRotateDragX = "CameraRotateDragX",
		CameraRotateDragY = "CameraRotateDragY";
}
