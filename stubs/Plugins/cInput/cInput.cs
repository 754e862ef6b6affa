// Stand-in for the cInput plugin: named inputs bound to keys, mouse buttons and mouse movements, read through the engine's Input.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An input has a name (e.g. "CameraLeft") and up to two bindings, each a KeyCode name ("A",
/// "LeftArrow", "Mouse0") or a mouse movement ("Mouse Left", "Mouse Right", "Mouse Up", "Mouse Down",
/// "Mouse Wheel Up", "Mouse Wheel Down", read from the engine's "Mouse X", "Mouse Y" and
/// "Mouse ScrollWheel" axes). An axis is named too and made of a negative and a positive input.
/// With usePlayerPrefs, changed bindings are stored in PlayerPrefs and replace SetKey's defaults.
/// </summary>
public static class cInput
{
    private const string PrefsPrefix = "cInput.";

    public static bool usePlayerPrefs = true;

    private static readonly Dictionary<string, Binding[]> inputs = new Dictionary<string, Binding[]>();
    private static readonly Dictionary<string, Axis> axes = new Dictionary<string, Axis>();

    /// <summary>
    /// Starts over with no inputs and no axes.
    /// </summary>
    public static void Init()
    {
        inputs.Clear();
        axes.Clear();
    }

    /// <summary>
    /// Defines an input with its default bindings; with usePlayerPrefs, stored bindings win.
    /// </summary>
    public static void SetKey(string name, string primary, string secondary = "")
    {
        if (usePlayerPrefs && PlayerPrefs.HasKey(PrefsPrefix + name))
        {
            string[] stored = PlayerPrefs.GetString(PrefsPrefix + name).Split('|');
            primary = stored[0];
            secondary = stored.Length > 1 ? stored[1] : string.Empty;
        }
        inputs[name] = new[] { Binding.Parse(primary), Binding.Parse(secondary) };
    }

    /// <summary>
    /// Rebinds an input; the secondary binding stays when none is given.
    /// </summary>
    public static void ChangeKey(string name, string primary, string secondary = null)
    {
        Binding[] bindings;
        string keptSecondary = inputs.TryGetValue(name, out bindings) ? bindings[1].name : string.Empty;
        inputs[name] = new[] { Binding.Parse(primary), Binding.Parse(secondary ?? keptSecondary) };
        if (usePlayerPrefs)
        {
            PlayerPrefs.SetString(PrefsPrefix + name, primary + "|" + (secondary ?? keptSecondary));
        }
    }

    /// <summary>
    /// Defines an axis from two inputs. A key moves the axis towards its end at sensitivity units a
    /// second and it falls back to 0 at gravity units a second once let go; a mouse movement adds
    /// the engine's mouse axis as it is.
    /// </summary>
    public static void SetAxis(string name, string negativeInput, string positiveInput, float sensitivity, float gravity)
    {
        axes[name] = new Axis { negative = negativeInput, positive = positiveInput, sensitivity = sensitivity, gravity = gravity, frame = -1 };
    }

    /// <summary>
    /// True while a binding of the input is held (a mouse movement: while the mouse moves that way).
    /// </summary>
    public static bool GetKey(string name)
    {
        return Any(name, binding => binding.Held());
    }

    /// <summary>
    /// True in the frame a binding of the input is pressed; mouse movements have no press.
    /// </summary>
    public static bool GetKeyDown(string name)
    {
        return Any(name, binding => binding.Pressed());
    }

    /// <summary>
    /// True in the frame a binding of the input is let go; mouse movements have no release.
    /// </summary>
    public static bool GetKeyUp(string name)
    {
        return Any(name, binding => binding.Released());
    }

    public static bool GetButton(string name)
    {
        return GetKey(name);
    }

    public static bool GetButtonDown(string name)
    {
        return GetKeyDown(name);
    }

    public static bool GetButtonUp(string name)
    {
        return GetKeyUp(name);
    }

    /// <summary>
    /// The axis's value this frame; 0 for a name that is no axis.
    /// </summary>
    public static float GetAxis(string name)
    {
        Axis axis;
        if (!axes.TryGetValue(name, out axis))
        {
            return 0f;
        }
        if (axis.frame != Time.frameCount)
        {
            axis.frame = Time.frameCount;
            float target = (GetKeyHeld(axis.positive) ? 1f : 0f) - (GetKeyHeld(axis.negative) ? 1f : 0f);
            float rate = target != 0f ? axis.sensitivity : axis.gravity;
            axis.keyValue = Mathf.MoveTowards(axis.keyValue, target, rate * Time.unscaledDeltaTime);
            axis.mouseValue = MouseAmount(axis.positive) - MouseAmount(axis.negative);
        }
        return axis.keyValue + axis.mouseValue;
    }

    private static bool Any(string name, Func<Binding, bool> test)
    {
        Binding[] bindings;
        return inputs.TryGetValue(name, out bindings) && (test(bindings[0]) || test(bindings[1]));
    }

    private static bool GetKeyHeld(string name)
    {
        return Any(name, binding => binding.mouseAxis == null && binding.Held());
    }

    private static float MouseAmount(string name)
    {
        Binding[] bindings;
        if (!inputs.TryGetValue(name, out bindings))
        {
            return 0f;
        }
        return bindings[0].MouseAmount() + bindings[1].MouseAmount();
    }

    private class Axis
    {
        public string negative;
        public string positive;
        public float sensitivity;
        public float gravity;
        public int frame;
        public float keyValue;
        public float mouseValue;
    }

    /// <summary>
    /// One binding: a key (mouse buttons are the keys Mouse0 to Mouse6), a mouse movement, or nothing.
    /// </summary>
    private class Binding
    {
        public string name;
        public KeyCode key;
        public string mouseAxis;
        public float mouseSign;

        public static Binding Parse(string name)
        {
            var binding = new Binding { name = name ?? string.Empty, key = KeyCode.None };
            switch (binding.name)
            {
                case "": break;
                case "Mouse Left": binding.mouseAxis = "Mouse X"; binding.mouseSign = -1f; break;
                case "Mouse Right": binding.mouseAxis = "Mouse X"; binding.mouseSign = 1f; break;
                case "Mouse Up": binding.mouseAxis = "Mouse Y"; binding.mouseSign = 1f; break;
                case "Mouse Down": binding.mouseAxis = "Mouse Y"; binding.mouseSign = -1f; break;
                case "Mouse Wheel Up": binding.mouseAxis = "Mouse ScrollWheel"; binding.mouseSign = 1f; break;
                case "Mouse Wheel Down": binding.mouseAxis = "Mouse ScrollWheel"; binding.mouseSign = -1f; break;
                default: binding.key = (KeyCode)Enum.Parse(typeof(KeyCode), binding.name); break;
            }
            return binding;
        }

        public bool Held()
        {
            return mouseAxis != null ? MouseAmount() > 0f : Input.GetKey(key);
        }

        public bool Pressed()
        {
            return Input.GetKeyDown(key);
        }

        public bool Released()
        {
            return Input.GetKeyUp(key);
        }

        /// <summary>
        /// How far the mouse moved this binding's way this frame; 0 for other bindings.
        /// </summary>
        public float MouseAmount()
        {
            return mouseAxis != null ? Mathf.Max(0f, Input.GetAxis(mouseAxis) * mouseSign) : 0f;
        }
    }
}
