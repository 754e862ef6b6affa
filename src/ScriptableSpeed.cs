/*
 * Drives four speed toggles, pause and three speeds, from code. SetSpeed turns one on by index,
 * and TogglePause switches between pause and the speed that was on before pausing. Both do nothing
 * while lockInteractivity is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptableSpeed : MonoBehaviour {
    [SerializeField]
    private Toggle pauseToggle;
    [SerializeField]
    private Toggle speed1Toggle;
    [SerializeField]
    private Toggle speed2Toggle;
    [SerializeField]
    private Toggle speed3Toggle;

    /// <summary>
    /// Not serialized, so it starts false on each run.
    /// </summary>
    [System.NonSerialized]
    public bool lockInteractivity;

    private Toggle lastToggle;

    public void SetSpeed(int index) {
        if (lockInteractivity) {
            return;
        }

        // Index 0 pauses and 1 to 3 pick a speed. Any other value only logs an error.
        switch (index) {
        case 0:
            pauseToggle.isOn = true;
            break;
        case 1:
            speed1Toggle.isOn = true;
            break;
        case 2:
            speed2Toggle.isOn = true;
            break;
        case 3:
            speed3Toggle.isOn = true;
            break;
        default:
            Debug.LogError("Invalid index", this);
            break;
        }
    }
    public void TogglePause() {
        if (lockInteractivity) {
            return;
        }

        if (!pauseToggle.isOn) {

            // store last selected for in case we unpause
            if (speed1Toggle.isOn) {
                lastToggle = speed1Toggle;
            } else if (speed2Toggle.isOn) {
                lastToggle = speed2Toggle;
            } else if (speed3Toggle.isOn) {
                lastToggle = speed3Toggle;
            }

            pauseToggle.isOn = true;
        } else {
            // Unpausing with nothing remembered falls back to speed 1. Otherwise the remembered
            // toggle is turned back on and forgotten, so the next unpause without a fresh pause
            // uses speed 1.
            if (lastToggle == null) {
                speed1Toggle.isOn = true;
            } else {
                lastToggle.isOn = true;
                lastToggle = null;
            }
        }
    }
}
