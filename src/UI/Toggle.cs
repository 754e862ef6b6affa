/*
 * Flips the toggle's on state, but only while it is interactable.
 */
namespace UI
{
	public class Toggle : UnityEngine.UI.Toggle
	{
		public void ToggleIsOn()
		{
			if (IsInteractable()) 
				isOn = !isOn;
		}
	}
}
