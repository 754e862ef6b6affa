using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// What the world tells the player: the bulletin board's pop-ups (a regular and an important
    /// one) and its list of messages, the information pages that the code opens by name, and the
    /// tutorial (WorldTutorial).
    /// </summary>
    public static class WorldMessages
    {
        // The information pages, by the names that the code opens them with; each sub-page shows the
        // text of its key, INFOPAGE_<name>_<number> in the language file.
        private static readonly string[] pages =
        {
            "GameSpeed", "Calendar", "Influence", "GlobalFaith", "FollowerPopup", "Teachings", "Ecology", "Overpopulation",
            "Distribute", "Social", "Socialiser", "Midwife", "FestivalAndPriest", "Trade", "Harbour", "Relations", "War",
            "ParticipantsInWar", "HecklerDiplomat", "Metal", "GemsGoldObsidian", "MiniMap:2"
        };

        public static void Build(Transform ui)
        {
            BuildBulletinBoard(Object.FindObjectOfType<BulletinBoard>());
            BuildInformationPanel(Object.FindObjectOfType<InformationPanel>());
            WorldTutorial.Build(ui);
        }

        // The pop-ups hide themselves (their objects too) until a message comes; the list opens and
        // closes with the Messages button, which shows the count of unread messages.
        private static void BuildBulletinBoard(BulletinBoard board)
        {
            Transform parent = board.transform;
            Button toggle = Kit.Button("Messages", parent, "Messages", board.ToggleMessageList);
            Kit.Wire(board, "messageCountText", Kit.Label("Count", toggle.transform, "0"));

            CanvasGroupController popup = PopupCanvas("NewMessage", parent);
            Kit.Wire(board, "newMessageParent", popup.transform);
            Kit.Wire(board, "newMessageCanvasControl", popup);
            Kit.Wire(board, "newMessageUI", MessageUI("Message", popup.transform, false));

            CanvasGroupController important = PopupCanvas("NewImportantMessage", parent);
            Kit.Wire(board, "newMessageParentImportant", important.transform);
            Kit.Wire(board, "newMessageCanvasControlImportant", important);
            Kit.Wire(board, "newImportantMessageUI", MessageUI("Message", important.transform, false));

            GameObject list = Kit.UiObj("List", parent);
            Kit.Wire(board, "listPanelAnimator", list.AddComponent<Animator>());
            Kit.Wire(board, "escapeMenu", list.AddComponent<EscapeMenuItem>());
            Kit.Wire(board, "messageListParent", Kit.UiObj("Entries", list.transform).transform);
            Kit.Wire(board, "messageUIPrefab", EngineHost.BuildAsset(() => MessageUI("BulletinMessage", null, true).gameObject));
        }

        private static CanvasGroupController PopupCanvas(string name, Transform parent)
        {
            GameObject go = Kit.UiObj(name, parent);
            go.AddComponent<CanvasGroup>();
            CanvasGroupController canvas = go.AddComponent<CanvasGroupController>();
            canvas.enableDisableGameObject = true;
            return canvas;
        }

        /// <summary>One message as BulletinMessageUI shows it; an entry of the list has its remove button and the fade of a new one.</summary>
        private static BulletinMessageUI MessageUI(string name, Transform parent, bool entry)
        {
            GameObject go = Kit.UiObj(name, parent);
            BulletinMessageUI message = go.AddComponent<BulletinMessageUI>();
            Kit.Wire(message, "titleText", Kit.Label("Title", go.transform));
            Kit.Wire(message, "descriptionText", Kit.Label("Description", go.transform));
            GameObject icon = Kit.UiObj("Icon", go.transform);
            Kit.Wire(message, "iconBackground", icon);
            Kit.Wire(message, "iconImage", Kit.Image("Image", icon.transform));
            Kit.Wire(message, "actionButton", go.AddComponent<Button>());
            if (entry)
            {
                GameObject fade = Kit.UiObj("New", go.transform);
                fade.AddComponent<CanvasGroup>();
                Kit.Wire(message, "newFadeCanvas", fade.AddComponent<CanvasGroupController>());
                Button remove = Kit.Button("Remove", go.transform, "x");
                EngineHost.AddPersistentListener(remove.onClick, message, "OnRemoveButtonClick");
                Kit.Wire(message, "removeButton", remove);
            }
            return message;
        }

        // The panel, hidden until a page opens: the pages under Pages, each with its sub-pages and
        // its Close button, and Previous/Next for a page of more than one sub-page. First-time hints
        // are on.
        private static void BuildInformationPanel(InformationPanel panel)
        {
            GameObject frame = Kit.UiObj("Panel", panel.transform);
            Kit.Wire(panel, "panel", frame);
            Transform root = Kit.UiObj("Pages", frame.transform).transform;
            Kit.Wire(panel, "pageRoot", root);
            Kit.Wire(panel, "prevButton", Kit.Button("Previous", frame.transform, "<", panel.PrevPage));
            Kit.Wire(panel, "nextButton", Kit.Button("Next", frame.transform, ">", panel.NextPage));
            foreach (string entry in pages)
            {
                string[] parts = entry.Split(':');
                int count = parts.Length > 1 ? int.Parse(parts[1]) : 1;
                GameObject page = Kit.UiObj(parts[0], root);
                page.SetActive(false);
                GameObject[] subPages = new GameObject[count];
                for (int i = 0; i < count; i++)
                {
                    Text text = Kit.Label("Text" + (i + 1), page.transform);
                    text.gameObject.AddComponent<LocalizedText>().localizedKey = "INFOPAGE_" + parts[0].ToUpperInvariant() + "_" + (i + 1);
                    subPages[i] = text.gameObject;
                }
                Kit.Wire(page.AddComponent<InformationPage>(), "subPages", subPages);
                Kit.Button("Close", page.transform, "Close", panel.Close);
            }
            panel.popupsEnabled = true;
        }
    }
}
