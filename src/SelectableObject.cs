/*
 * Base for objects that can be selected. Select and Deselect set IsSelected and, when a notifier
 * object is assigned, show or hide it to match.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public abstract class SelectableObject : MonoBehaviour {

    [SerializeField] private GameObject selectionNotifier;

    public GameObject GetSelectionNotifier { get { return selectionNotifier; } }

    public bool IsSelected { get; protected set; }

    void Awake() {
    }

    public virtual void Select() {
        IsSelected = true;
        if (selectionNotifier) {
            selectionNotifier.SetActive(IsSelected);
        }
    }

    public virtual void Deselect() {
        IsSelected = false;
        if (selectionNotifier) {
            selectionNotifier.SetActive(IsSelected);
        }
    }
}
