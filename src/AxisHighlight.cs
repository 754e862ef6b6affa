/*
 * Holds colours, a delay and an axis name for an Image highlight, and caches the required Image in
 * Awake; Reset supplies the inspector defaults.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Image))]
public class AxisHighlight : MonoBehaviour
{
	[SerializeField]
	private Color32 inactiveColor;

	[SerializeField]
	private Color32 activeColor;

	[SerializeField]
	private float delay;

	[SerializeField]
	[AxisAction]
	private string axisToDetect;
    private Image image;

	private float timer;

    /// <summary>
    /// Unity runs this in the editor when the component is added or reset.
    /// </summary>
    private void Reset()
    {
        inactiveColor = new Color32(255, 255, 255, 255);
        activeColor = new Color32(160, 160, 160, 255);
        delay = 0.5f;
    }

    private void Awake()
	{
		image = GetComponent<Image>();
	}

	private void Update()
	{
	}
}
