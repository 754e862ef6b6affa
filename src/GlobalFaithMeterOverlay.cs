/*
 * Fills the attached Image each frame with current global faith as a fraction of the maximum,
 * clamped to 0–1.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalFaithMeterOverlay : MonoBehaviour {
    [SerializeField]
    private GlobalFaith globalFaith;

    private Image globalFaithMeter;

    private void Start() {
        globalFaithMeter = GetComponent<Image>();
    }

    private void Update() {
        // For example, 30 of 120 units fills a quarter, and any value above the maximum stays
        // full.
        globalFaithMeter.fillAmount = Mathf.Clamp( globalFaith.GetGlobalFaith() / globalFaith.values.maximumFaithUnits, 0, 1);
    }
}
