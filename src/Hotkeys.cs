using UnityEngine;
using UnityEngine.Events;

public class Hotkeys : MonoBehaviour {
    [System.Serializable]
    public struct Binding {
        [KeyAction]
        public string action;
        public UnityEvent onPress;
    }

    public Binding[] bindings;

    private void Update() {
        // All hotkeys are ignored while the ancestor screen exists and is not in Overworld mode.
        if (AncestorScreen.Instance != null && AncestorScreen.Instance.CurrentScreenMode != AncestorScreen.ScreenMode.Overworld) {
            return;
        }

        // Every binding whose key went down fires, so two bindings on one action both run.
        for (int i = 0, count = bindings.Length; i < count; ++i) {
            Binding binding = bindings[i];

            if (cInput.GetKeyDown(binding.action)) {
                binding.onPress.Invoke();
            }
        }
    }
}
