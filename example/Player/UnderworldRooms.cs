using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The ways between the world and the underworld: the world's buttons down to the advisors and
    /// the chronicler, the chronicler's speech bubble, and the advisors' room with its way out and
    /// the spots where the dead followers gather.
    /// </summary>
    public static class UnderworldRooms
    {
        /// <summary>The count of the advisors' room's spots, and so of the dead followers that it shows.</summary>
        private const int HangoutSpots = 5;

        /// <summary>
        /// The world's buttons: the advisors' one, locked until the first follower's death
        /// (AncestorScreen enables it and shows its mark then), and the chronicler's.
        /// </summary>
        public static void BuildWorldButtons(AncestorScreen ancestorScreen)
        {
            Button advisors = Kit.Button("AdvisorButton", ancestorScreen.transform, "Advisors", ancestorScreen.AdvisorScreenButtonPressed);
            advisors.interactable = false;
            Kit.Wire(ancestorScreen, "_advisorButton", advisors);
            GameObject notification = Kit.Label("Notification", advisors.transform, "!").gameObject;
            notification.SetActive(false);
            Kit.Wire(ancestorScreen, "_advisorNotificationSymbol", notification);
            Kit.Button("ChroniclerButton", ancestorScreen.transform, "Chronicler", ancestorScreen.GoToChroniclerScreen);
        }

        /// <summary>The chronicler's speech bubble and the advisors' room, in the underworld scene.</summary>
        public static void Build(GameObject root, ChroniclerScreen chronicler)
        {
            Kit.Wire(chronicler, "speechBubble", SpeechBubble(chronicler.transform));

            // Shown while underground, in both rooms, as the couch is; its controls only while the
            // camera faces the advisors.
            Canvas advisors = Kit.Canvas("Advisors", root.transform);
            advisors.tag = "AncestorObjectsShared";
            GameObject controls = Kit.UiObj("Controls", advisors.transform);
            controls.SetActive(false);
            advisors.gameObject.AddComponent<AdvisorsView>().controls = controls;
            Kit.Button("ToTheWorld", controls.transform, "To the world", () => AncestorScreen.Instance.GoToOverworldScreen());
            Kit.Button("Chronicler", controls.transform, "Chronicler", () => AncestorScreen.Instance.SwitchUnderworldScreen());
            GameObject[] spots = new GameObject[HangoutSpots];
            for (int i = 0; i < spots.Length; i++)
            {
                spots[i] = Kit.UiObj("Follower" + (i + 1), advisors.transform);
                Kit.Label("Name", spots[i].transform);
                spots[i].SetActive(false);
            }
            Kit.Wire(Object.FindObjectOfType<DeathQueue>(), "hangoutFollowers", spots);
        }

        // The bubble stays active, as its queue runs in its Update; its panel fades and goes away
        // when hidden. A click on the panel's Continue goes on; a question's answers hide with their
        // buttons, the texts being the buttons' labels.
        private static ChroniclerSpeechBubble SpeechBubble(Transform parent)
        {
            ChroniclerSpeechBubble bubble = Kit.UiObj("SpeechBubble", parent).AddComponent<ChroniclerSpeechBubble>();
            GameObject panel = Kit.UiObj("Panel", bubble.transform);
            CanvasGroupController fade = panel.AddComponent<CanvasGroupController>();
            fade.enableDisableGameObject = true;
            fade.onByDefault = false;
            Kit.Wire(bubble, "_canvasController", fade);
            Kit.Wire(bubble, "_generalText", Kit.Label("Text", panel.transform));
            Button next = Kit.Button("Continue", panel.transform, "");
            next.onClick.AddListener(bubble.OnClicked);
            Kit.Wire(bubble, "_speechBubbleButton", next);
            Kit.Wire(bubble, "_continueParent", Kit.Image("ContinueMark", panel.transform).gameObject);
            GameObject options = Kit.UiObj("Options", panel.transform);
            Kit.Wire(bubble, "_optionsParent", options);
            Button left = Kit.Button("Left", options.transform, "");
            Button right = Kit.Button("Right", options.transform, "");
            Kit.Wire(bubble, "_optionButtonLeft", left);
            Kit.Wire(bubble, "_optionButtonRight", right);
            Kit.Wire(bubble, "_optionTextLeft", left.GetComponentInChildren<Text>());
            Kit.Wire(bubble, "_optionTextRight", right.GetComponentInChildren<Text>());
            return bubble;
        }
    }
}
