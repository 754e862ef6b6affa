using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>The typed commands that stand in for mouse and keyboard.</summary>
    public static class Commands
    {
        /// <summary>The commands, as the player lists them.</summary>
        public const string Usage = "frames N, click <path>, key <KeyCode>, type <path> <text>, set <path> <value>, scroll <notches>, signin <token>, chat <viewer> <text>, show [path], quit";

        /// <summary>Carries out one command line; false when the player should stop.</summary>
        public static bool Run(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "frames":
                    int count;
                    if (!int.TryParse(argument, out count) || count < 0)
                    {
                        output.WriteLine("frames takes a number");
                        return true;
                    }
                    EngineHost.RunFrames(count);
                    output.WriteLine("ran " + count + " frames");
                    return true;
                case "click":
                    GameObject target = Find(argument, output);
                    if (target != null && EngineHost.Click(target))
                    {
                        output.WriteLine("clicked " + argument);
                        EngineHost.RunFrame();
                    }
                    else if (target != null && target.GetComponent<RectTransform>() == null)
                    {
                        // An object of the world that takes no click itself: the pointer goes over it, and the mouse button of the
                        // game's CameraDrag binding (Startup.SetupInput: Mouse0) is pressed for a frame and released the next.
                        EngineHost.PointAt(target);
                        EngineHost.PressMouseButton(0);
                        EngineHost.RunFrames(3);
                        output.WriteLine("clicked " + argument);
                    }
                    else if (target != null)
                    {
                        output.WriteLine("nothing to click at " + argument);
                        EngineHost.RunFrame();
                    }
                    return true;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(argument, true, out key))
                    {
                        output.WriteLine("no key " + argument);
                        return true;
                    }
                    EngineHost.PressKey(key);
                    EngineHost.RunFrames(2);
                    output.WriteLine("pressed " + key);
                    return true;
                case "type":
                    string[] pathAndText = argument.Split(new[] { ' ' }, 2);
                    GameObject field = Find(pathAndText[0], output);
                    if (field != null)
                    {
                        string text = pathAndText.Length > 1 ? pathAndText[1] : string.Empty;
                        output.WriteLine(EngineHost.TypeText(field, text) ? "typed into " + pathAndText[0] : "no text field at " + pathAndText[0]);
                        EngineHost.RunFrame();
                    }
                    return true;
                case "set":
                    string[] pathAndValue = argument.Split(new[] { ' ' }, 2);
                    GameObject control = Find(pathAndValue[0], output);
                    float number;
                    if (control != null)
                    {
                        if (pathAndValue.Length < 2 || !float.TryParse(pathAndValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        {
                            output.WriteLine("set takes a path and a number");
                        }
                        else if (control.GetComponent<Slider>() != null)
                        {
                            // As a drag would: the slider clamps it and raises its event.
                            control.GetComponent<Slider>().value = number;
                            output.WriteLine("set " + pathAndValue[0] + " to " + control.GetComponent<Slider>().value);
                        }
                        else if (control.GetComponent<Dropdown>() != null)
                        {
                            control.GetComponent<Dropdown>().value = (int)number;
                            output.WriteLine("set " + pathAndValue[0] + " to " + control.GetComponent<Dropdown>().value);
                        }
                        else
                        {
                            output.WriteLine("no slider or dropdown at " + pathAndValue[0]);
                        }
                        EngineHost.RunFrame();
                    }
                    return true;
                case "scroll":
                    float notches;
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out notches))
                    {
                        output.WriteLine("scroll takes a number of notches (up is positive)");
                        return true;
                    }
                    EngineHost.ScrollWheel(notches);
                    EngineHost.RunFrames(2);
                    output.WriteLine("scrolled " + notches);
                    return true;
                case "signin":
                    // The browser's answer to the sign-in page: the token reaches the waiting sign-in (TwitchUnity.AuthServer).
                    TwitchUnity.AuthServer.PostToken(argument);
                    EngineHost.RunFrame();
                    output.WriteLine("the sign-in page answered with the token " + argument);
                    return true;
                case "chat":
                    string[] viewerAndText = argument.Split(new[] { ' ' }, 2);
                    if (viewerAndText.Length < 2)
                    {
                        output.WriteLine("chat takes a viewer and a text");
                        return true;
                    }
                    TwitchUnity.Chat.PostViewerMessage(viewerAndText[0], viewerAndText[1]);
                    EngineHost.RunFrame();
                    output.WriteLine(viewerAndText[0] + " wrote in the chat: " + viewerAndText[1]);
                    return true;
                case "show":
                    Show(argument.Length == 0 ? null : argument, output);
                    return true;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + parts[0] + " (" + Usage + ")");
                    return true;
            }
        }

        private static GameObject Find(string path, TextWriter output)
        {
            GameObject found = path.Length == 0 ? null : path.Contains('#') ? FindNth(path) : GameObject.Find(path);
            if (found == null)
            {
                output.WriteLine("no active object at " + path);
            }
            return found;
        }

        /// <summary>
        /// A path whose names may say which of the active objects of that name is meant, counted
        /// from 1 in the order show lists them: "Chronicle/Events/HistoryEvent#2".
        /// </summary>
        private static GameObject FindNth(string path)
        {
            Transform[] level = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();
            Transform found = null;
            foreach (string part in path.Trim('/').Split('/'))
            {
                int mark = part.LastIndexOf('#');
                int number;
                string name = part;
                if (mark < 0 || !int.TryParse(part.Substring(mark + 1), out number))
                {
                    number = 1;
                }
                else
                {
                    name = part.Substring(0, mark);
                }
                found = level.Where(t => t.name == name && t.gameObject.activeInHierarchy).Skip(number - 1).FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                level = found.Cast<Transform>().ToArray();
            }
            return found.gameObject;
        }

        /// <summary>
        /// Writes the texts of the active UI under the path (everywhere when none is given), as the
        /// screen would show them: one line an object that shows text or takes a click.
        /// </summary>
        public static void Show(string path, TextWriter output)
        {
            GameObject[] roots = path == null
                ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray()
                : new[] { Find(path, output) }.Where(g => g != null).ToArray();
            foreach (GameObject root in roots)
            {
                Write(root.transform, PathOf(root.transform.parent), output);
            }
        }

        private static string Format(Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z);
        }

        private static string PathOf(Transform t)
        {
            return t == null ? string.Empty : PathOf(t.parent) + NameOf(t) + "/";
        }

        // The second and later active children of one name are told apart by their number.
        private static string NameOf(Transform t)
        {
            int number = t.parent == null || !t.gameObject.activeInHierarchy ? 1
                : t.parent.Cast<Transform>().TakeWhile(c => c != t).Count(c => c.name == t.name && c.gameObject.activeInHierarchy) + 1;
            return number > 1 ? t.name + "#" + number : t.name;
        }

        private static void Write(Transform t, string prefix, TextWriter output)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            string path = prefix + NameOf(t);
            StringBuilder line = new StringBuilder();
            Text text = t.GetComponent<Text>();
            if (text != null && text.enabled && text.color.a > 0f && !string.IsNullOrEmpty(text.text))
            {
                line.Append(" \"").Append(text.text.Replace("\r", "").Replace("\n", " / ")).Append('"');
            }
            // The texts in the world, as the balloons over followers.
            TextMesh mesh = t.GetComponent<TextMesh>();
            if (mesh != null && !string.IsNullOrEmpty(mesh.text))
            {
                line.Append(" \"").Append(mesh.text.Replace("\n", " / ")).Append('"');
            }
            InputField input = t.GetComponent<InputField>();
            if (input != null)
            {
                line.Append(" [text field: \"").Append(input.text).Append("\"]");
            }
            Selectable selectable = t.GetComponent<Selectable>();
            if (selectable != null && !(selectable is InputField))
            {
                line.Append(" [").Append(selectable.GetType().Name.ToLowerInvariant()).Append(selectable.IsInteractable() ? "" : ", disabled");
                Toggle toggle = selectable as Toggle;
                if (toggle != null)
                {
                    line.Append(toggle.isOn ? ", on" : ", off");
                }
                Slider slider = selectable as Slider;
                if (slider != null)
                {
                    line.Append(", ").Append(slider.value);
                }
                line.Append(']');
            }
            Image image = t.GetComponent<Image>();
            if (image != null && image.enabled && image.type == Image.Type.Filled)
            {
                // A bar or dial: how full it is.
                line.Append(string.Format(CultureInfo.InvariantCulture, " [fill {0:0.00}]", image.fillAmount));
            }
            Camera camera = t.GetComponent<Camera>();
            if (camera != null && camera.enabled)
            {
                // Where the view is: the camera's position and its rotation (pitch, yaw, roll in degrees).
                line.Append(" [camera at ").Append(Format(t.position)).Append(", turned ").Append(Format(t.eulerAngles)).Append(']');
            }
            if (line.Length > 0)
            {
                output.WriteLine(path + ":" + line);
            }
            foreach (Transform child in t)
            {
                Write(child, path + "/", output);
            }
        }
    }
}
