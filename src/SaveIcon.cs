/*
 * Spins a save indicator around Z using unscaled time, so it keeps turning while game time is
 * paused, and turns off canvas pixel-perfect rendering while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveIcon : MonoBehaviour
{
	[SerializeField] private Canvas canvas;

	[SerializeField] private float rotationSpeed;
	private Vector3 rotation;

	void OnEnable()
	{
		canvas.overridePixelPerfect = true;
		canvas.pixelPerfect = false;
	}

	void Update()
	{
		rotation += new Vector3(0, 0, 1) * Time.unscaledDeltaTime * rotationSpeed;
		transform.rotation = Quaternion.Euler(rotation);
	}

	void OnDisable()
	{
		canvas.pixelPerfect = true;
		canvas.overridePixelPerfect = false;
	}
}
