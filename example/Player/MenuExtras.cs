using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The menu's further parts: the Changelog and BugReport pages (reached from the main page), the
    /// link buttons, and the Twitch sign-in on the options page with the menu's TwitchAPI object.
    /// </summary>
    public static class MenuExtras
    {
        public static void Build(Transform canvas, Menu menu)
        {
            Transform main = canvas.Find("Main");
            GameObject[] pages = (GameObject[])EngineHost.Read(menu, "pages");
            Kit.Wire(menu, "pages", pages.Concat(new[] { BuildChangelog(canvas, menu), BuildBugReport(canvas, menu) }).ToArray());
            Kit.Button("Changelog", main, "Changelog", () => menu.PushPage("Changelog"));
            Kit.Button("BugReport", main, "Report a bug", () => menu.PushPage("BugReport"));
            Transform links = Kit.UiObj("Links", main).transform;
            Link("Website", links, "Website", "https://game.example/");
            Link("Community", links, "Community", "https://community.game.example/");

            // The sign-in finds the menu's TwitchAPI by its tag; it keeps the token in the options.
            GameObject twitch = Kit.Obj("TwitchAPI");
            twitch.tag = TwitchAPI.TAG;
            twitch.AddComponent<TwitchAPI>();
            BuildTwitchLogin(canvas.Find("Options/Twitch"));
        }

        // A button that opens its address.
        private static void Link(string name, Transform parent, string caption, string url)
        {
            Button button = Kit.Button(name, parent, caption);
            URLButton link = button.gameObject.AddComponent<URLButton>();
            link.url = url;
            button.onClick.AddListener(link.OnClick);
        }

        // The changelog page: the current version's title and notes, and the history, a line of
        // text for each hundred lines of it. The file is the changelog text asset.
        private static GameObject BuildChangelog(Transform parent, Menu menu)
        {
            GameObject page = Kit.UiObj("Changelog", parent);
            Changelog changelog = page.AddComponent<Changelog>();
            changelog.changelog = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "changelog.txt"))) { name = "changelog" };
            changelog.currentTitle = Kit.Label("Title", page.transform);
            changelog.currentLog = Kit.Label("Current", page.transform);
            changelog.historyLogParent = Kit.UiObj("History", page.transform).transform;
            changelog.historyLogPrefab = EngineHost.BuildAsset(() => Kit.Label("Entry", null));
            Kit.Button("Back", page.transform, "Back", menu.PopPage);
            return page;
        }

        // The bug report page: a description, sent after a confirmation; the message box tells how
        // it went, and once it is sent the page closes.
        private static GameObject BuildBugReport(Transform parent, Menu menu)
        {
            GameObject page = Kit.UiObj("BugReport", parent);
            BugReportBehavior report = page.AddComponent<BugReportBehavior>();
            report.header = Kit.Label("Title", page.transform, "Report a bug");
            report.input = Kit.Input("Description", page.transform);
            report.submit = Kit.Button("Send", page.transform, "Send", report.SendReport);
            // Nothing to send yet.
            report.submit.interactable = false;
            report.back = Kit.Button("Back", page.transform, "Back", menu.PopPage);
            report.dialog = MenuScenes.Dialog("Confirm", page.transform);
            report.messageBox = MessageBox("Message", page.transform);
            report.onSent = new UnityEvent();
            report.onSent.AddListener(menu.PopPage);
            return page;
        }

        // A dialog with a text and an OK button, hidden until shown.
        private static Dialog MessageBox(string name, Transform parent)
        {
            GameObject go = Kit.UiObj(name, parent);
            Dialog box = go.AddComponent<Dialog>();
            Kit.Wire(box, "label", Kit.Label("Text", go.transform));
            Kit.Button("Ok", go.transform, "OK", box.OnYesClicked);
            go.SetActive(false);
            return box;
        }

        // Options/Twitch/Login: Connect (Disconnect once signed in) asks first, then waits for the
        // sign-in page's answer (Auth, with Cancel); LoginInfo shows who is signed in, Error why a
        // sign-in failed.
        private static void BuildTwitchLogin(Transform parent)
        {
            GameObject go = Kit.UiObj("Login", parent);
            TwitchLoginGUI login = go.AddComponent<TwitchLoginGUI>();
            Button connect = Kit.Button("Connect", go.transform, "Connect", login.OnConnectButtonPressed);
            Kit.Wire(login, "buttonText", connect.GetComponentInChildren<Text>());

            GameObject info = Kit.UiObj("LoginInfo", go.transform);
            Kit.Wire(login, "loginParent", info);
            GameObject logo = Kit.UiObj("Logo", info.transform);
            logo.SetActive(false);
            Kit.Wire(login, "userLogoParent", logo);
            Kit.Wire(login, "userLogo", Kit.Image("Image", logo.transform));
            Kit.Wire(login, "loggedInText", Kit.Label("Status", info.transform, "Not logged in"));

            GameObject auth = Kit.UiObj("Auth", go.transform);
            Kit.Wire(login, "authParent", auth);
            Kit.Wire(login, "authStatusText", Kit.Label("Status", auth.transform));
            Kit.Button("Cancel", auth.transform, "Cancel", login.OnAuthCancelButtonPressed);
            auth.SetActive(false);
            Kit.Wire(login, "authConfirmDialog", MenuScenes.Dialog("ConfirmConnect", go.transform));

            GameObject error = Kit.UiObj("Error", go.transform);
            Kit.Wire(login, "errorMessageParent", error);
            Kit.Wire(login, "errorMessageText", Kit.Label("Text", error.transform));
            error.SetActive(false);
        }
    }
}
