/*
 * Routes the Escape key through layered menus. The first layer in list order that has any open
 * menu is closed completely, and the main menu toggles only when no layer has an open menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class EscapeMenuControls : MonoBehaviour {

	[System.Serializable]
	public class Layer
	{
		public List<EscapeMenuItem> menus = new List<EscapeMenuItem>();
	}

	[SerializeField]
	private EscapeMenuItem menu;

	[SerializeField]
	private List<Layer> layers = new List<Layer>();

	public void OnEscapePress()
	{
		// Escape does nothing while the map has no followers.
		if(Map.current.followers.Count == 0) return;

		bool closed = CloseHighestLayer();

		if(!closed) ToggleMenu();
	}

	public void CloseAllOpenWindows()
	{
		foreach(var layer in layers)
		{
			foreach(var menu in layer.menus)
			{
				if(menu.isOpen) menu.Close();
			}
		}
	}

	/// <summary>
	/// Example: with layers [popups, windows] both open, successive presses close the popups, then
	/// the windows, then toggle the menu.
	/// </summary>
	private bool CloseHighestLayer()
	{
		bool closedLayer = false;

		foreach(var layer in layers)
		{
			bool layerOpen = false;
			foreach(var menu in layer.menus)
			{
				if(menu.isOpen) 
				{
					layerOpen = true;
					break;
				}
			}

			if(layerOpen)
			{
				foreach(var menu in layer.menus)
				{
					if(menu.isOpen) menu.Close();
				}

				closedLayer = true;
			}

			if(closedLayer) break;
		}

		return closedLayer;
	}

	private void ToggleMenu()
	{
		menu.Toggle();
	}

}
