/*
 * Enables one of two behaviours and disables the other, applying the initial choice at Start;
 * Switch is ignored while inactive.
 */
using UnityEngine;

public class ComponentFlip : MonoBehaviour
{
	[SerializeField]
	private bool initial;
	[SerializeField]
	private Behaviour componentOff;
	[SerializeField]
	private Behaviour componentOn;

	void Start()
	{
		Switch (initial);
	}

	public void Switch (bool on)
	{
		if (isActiveAndEnabled) {
			componentOff.enabled = !on;
			componentOn.enabled = on;
		}
	}
}
