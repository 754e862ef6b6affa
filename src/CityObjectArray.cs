using UnityEngine;

[AddComponentMenu("Feedback/CityObjects")]
public class CityObjectArray : GameObjectArray {
	protected override void Start () {
		ICityID citySkin = GetComponentInParent<ICityID>();
		// Follows later index changes as well as the current one; negative indices are ignored.
		citySkin.cityIndexChanged += UpdateIndex;
		UpdateIndex(citySkin.cityID);
		base.Start();
	}

	private void OnDestroy() {
		// The parent is looked up again here, since the reference from Start is not stored.
		ICityID citySkin = GetComponentInParent<ICityID>();
		if (citySkin != null) {
			citySkin.cityIndexChanged -= UpdateIndex;
		}
	}

	private void UpdateIndex(int index) {
		if (index >=0) {
			SetIndex (index);
		}
	}
}
