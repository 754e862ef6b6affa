using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Runs its events when the pointer enters and leaves this UI object (not while disabled).
/// </summary>
public class OnHoverAction : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private UnityEvent onHoverEnter = new UnityEvent();

    [SerializeField]
    private UnityEvent onHoverExit = new UnityEvent();

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (enabled)
        {
            onHoverEnter.Invoke();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (enabled)
        {
            onHoverExit.Invoke();
        }
    }
}
