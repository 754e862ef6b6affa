/*
 * Lets a scene list Initializable components that receive Initialize in array order during this
 * object's Awake and DeInitialize in the same order when it is destroyed.
 */
using UnityEngine;

public abstract class Initializable : MonoBehaviour {
    public abstract void Initialize();

    public virtual void DeInitialize() { }
}

public class Initializer : MonoBehaviour {
    [SerializeField]
    private Initializable[] initializables;

    private void Awake() {
        foreach (var initializable in initializables) {
            initializable.Initialize();
        }
    }

    private void OnDestroy() {
        foreach (var initializable in initializables) {
            initializable.DeInitialize();
        }
    }
}
