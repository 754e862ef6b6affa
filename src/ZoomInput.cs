/*
 * Reports zoom and altitude using limits taken from the main camera's CameraController, which must
 * exist when Awake runs.
 */
using UnityEngine;

[AddComponentMenu( "Music/Zoom Input" )]
public class ZoomInput : MonoBehaviour
{
	private const float altitude = 0.85f; // for the music

	private CameraController cameraController;
	private float timehigh;
	private float timelow;

	public float MaxZoomHeight { get { return cameraController.maxFocusPointDistance; } }

	public float MinZoomHeight { get { return cameraController.minGroundDistance; } }

	public float ZoomAmount
	{
		get
		{
			// Gives 1 at the minimum height and 0 at the maximum: with a min of 10, a max of 110
			// and y at 60, the result is 0.5.
			return 1f - ( transform.position.y - MinZoomHeight ) / ( MaxZoomHeight - MinZoomHeight );
		}
	}

	public float zoom
	{
		get;
		private set;
	}

	private void Awake()
	{
		cameraController = Camera.main.GetComponent<CameraController>();
	}

	public CameraAltitude GetAltitude()
	{
		// Ties count as low, and both timers are reset whichever result is returned.
		if( timehigh > timelow )
		{
			ResetAltitudeTime();
			return CameraAltitude.High;
		}
		else
		{
			ResetAltitudeTime();
			return CameraAltitude.Low;
		}
	}

	public void ResetAltitudeTime()
	{
		timehigh = 0;
		timelow = 0;
	}
}
