/*
 * Forwards enable and disable requests to two UnityEvents wired in the inspector. When
 * tieToGameObject is set, the component's own OnEnable and OnDisable also fire them, so the wired
 * controls follow the object's active state.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameController : MonoBehaviour
{
    [SerializeField]
    private bool tieToGameObject;

    public UnityEvent onEnableControl;
    public UnityEvent onDisableControl;
	
	private void OnEnable()
    {
		if (tieToGameObject)
        {
            EnableControl();
        }
	}

    private void OnDisable()
    {
        if (tieToGameObject)
        {
            DisableControl();
        }
    }

    public void EnableControl()
    {
        onEnableControl.Invoke();
    }

    public void DisableControl()
    {
        onDisableControl.Invoke();
    }
}
