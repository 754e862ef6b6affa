/*
 * Invokes the inspector-set onPressed event on any frame where some key goes down.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnyKey : MonoBehaviour
{
    [SerializeField]
    private UnityEvent onPressed;

    private void Update()
    {
        if (Input.anyKeyDown)
            onPressed.Invoke();
    }
}
