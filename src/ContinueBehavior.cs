/*
 * On each enable, lets the required Selectable be clicked only when SaveFile reports an available
 * save.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class ContinueBehavior : MonoBehaviour
{
    private Selectable selectable;

    private void Awake()
    {
        selectable = GetComponent<Selectable>();
    }

    private void OnEnable()
    {
        selectable.interactable = SaveFile.Get().IsAnyAvailable();
    }
}
