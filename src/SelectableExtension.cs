/*
 * Sets a Selectable's interactable flag, and does nothing when the flag already matches.
 */
using UnityEngine.UI;

public static class SelectableExtension
{

	public static void SetInteractable(this Selectable source, bool condition)
	{
		if(source.interactable != condition)
		{
			source.interactable = condition;
			//Unity won't refresh selectable state when active
			if (condition)
			{
				// On an active object, this cycle also fires OnDisable and OnEnable on its enabled
				// components.
				source.gameObject.SetActive (false);
				source.gameObject.SetActive (true);
			}
		}
	}

}
