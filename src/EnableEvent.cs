/*
 * Raises the UnityEvents assigned in the Inspector whenever this component becomes enabled or
 * disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnableEvent : MonoBehaviour
{
    public UnityEvent onEnable;
    public UnityEvent onDisable;

    void OnEnable()
    {
        onEnable.Invoke();
    }

    void OnDisable()
    {
        onDisable.Invoke();
    }
}
