/*
 * Handles clicks on the chat-responses toggle, asking for confirmation before the toggle reads on.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class TwitchOptionsHelper : MonoBehaviour {

    [SerializeField]
    private Dialog confirmDialog = null;

    [SerializeField]
    private Toggle cityResponseToggle = null;

    public void OnCityResponsesClicked() {
        // Turning it off - let it happen immediately.
        if (!cityResponseToggle.isOn) {
            // When the toggle reads off, it shows a warning and turns it on only if the dialog is
            // confirmed.
            confirmDialog.Show(LocalizationUtility.GetTextValue("OPTIONS_TWITCH_CHAT_RESPONSESTATE_WARNING"),() => cityResponseToggle.isOn = true);
        } else {
            cityResponseToggle.isOn = !cityResponseToggle.isOn;
        }
    }
}
