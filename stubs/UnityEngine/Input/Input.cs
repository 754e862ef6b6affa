// Part of the engine stand-in (replaces Unity): Input: the keys, mouse buttons, mouse position and wheel of this frame, as the host gave them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // The engine's default input axes: "Mouse X" and "Mouse Y" move 0.1 per pixel, the wheel 0.1 per notch.
        private const float MouseSensitivity = 0.1f;

        // Keys and mouse buttons (KeyCode.Mouse0 and on) down this frame, gone down this frame, and gone up this frame.
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        internal static Vector3 position;
        internal static Vector3 positionDelta;
        internal static float scroll;

        public static Vector3 mousePosition
        {
            get { return position; }
        }

        public static bool anyKeyDown
        {
            get { return down.Count > 0; }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return held.Contains(MouseKey(button));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down.Contains(MouseKey(button));
        }

        private static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6)
            {
                throw new ArgumentException("Invalid mouse button index.");
            }
            return KeyCode.Mouse0 + button;
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return positionDelta.x * MouseSensitivity;
                case "Mouse Y":
                    return positionDelta.y * MouseSensitivity;
                case "Mouse ScrollWheel":
                    return scroll * MouseSensitivity;
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
        }
    }
}
