/*
 * An icon button for one City. Assigning targetCity shows or hides the button and both images and
 * sets the city's symbol sprite. SelectCity selects the city and teleports the main camera's
 * CameraController to it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Tooltip))]
public class CityIcon : MonoBehaviour {
	City _targetCity;
	[SerializeField] Image backgroundImage;
	[SerializeField] Image cityImage;

	Button thisButton;
	CameraController cameraController;

	public City targetCity {
		get {
			return _targetCity;
		}
		set {
			_targetCity = value;
			if (_targetCity == null) {
				thisButton.enabled = false;
				cityImage.enabled = false;
				backgroundImage.enabled = false;
			} else {
				thisButton.enabled = true;
				backgroundImage.enabled = true;
				cityImage.enabled = true;
				cityImage.sprite = _targetCity.citySymbolSprite;
			}
		}
	}

	public void SelectCity () {
		if (_targetCity != null) {
			_targetCity.SelectCity();
			cameraController.TeleportTo(_targetCity.transform.position);
		}
	}

	public void Initialize (City p_targetCity) {
		thisButton = GetComponent<Button>();
		// The Button must be cached on the line above before this setter runs, because the setter
		// enables or disables it.
		targetCity = p_targetCity;

		if (cameraController == null) {
			cameraController = Camera.main.GetComponent<CameraController>();
		}
	}
}
