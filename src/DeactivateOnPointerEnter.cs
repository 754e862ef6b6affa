/*
 * Hides its own GameObject as soon as the pointer enters it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DeactivateOnPointerEnter : MonoBehaviour, IPointerEnterHandler {

	public void OnPointerEnter(PointerEventData eventData) {
		gameObject.SetActive(false);
	}
}
