// Part of the engine stand-in, and not Unity's API: the host's input: keys and mouse buttons it presses, the mouse,
// the wheel, the screen size, clicks on objects, the object of the world the pointer is over and text typed into input
// fields. Nothing is pressed otherwise.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Given by the host since the last frame began; they take effect when the next one begins.
        private static readonly HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        private static Vector3 mousePosition;
        private static Vector3 lastFrameMousePosition;
        private static float pendingScroll;

        // The object the pointer is over (the last one clicked), and it with its parents, which had the pointer enter.
        private static GameObject pointerEnter;
        private static readonly List<GameObject> hovered = new List<GameObject>();

        // The object of the world (not the UI) that the host holds the pointer over.
        private static GameObject worldPointer;

        /// <summary>Presses a key (or mouse button) for one frame: down in the next frame, up in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            pressedKeys.Add(key);
        }

        /// <summary>Holds a key down from the next frame until it is released.</summary>
        public static void HoldKey(KeyCode key)
        {
            heldKeys.Add(key);
        }

        /// <summary>Lets a held key go: up in the next frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            heldKeys.Remove(key);
        }

        /// <summary>Presses a mouse button (0 left, 1 right, 2 middle) for one frame.</summary>
        public static void PressMouseButton(int button)
        {
            PressKey(KeyCode.Mouse0 + button);
        }

        /// <summary>Moves the mouse to a point on the screen, in pixels from the bottom left, from the next frame on. The
        /// pointer leaves the object it was over.</summary>
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
            MovePointerTo(null, NewPointerEventData());
            worldPointer = null;
        }

        /// <summary>Holds the pointer over an object of the world, off the UI: the mouse goes to the object's point on the main
        /// camera's screen from the next frame on, and a ray from the camera under the pointer meets the object (Physics),
        /// until the mouse moves or a click goes elsewhere.</summary>
        public static void PointAt(GameObject target)
        {
            Camera camera = Camera.main;
            Vector3 point = camera != null ? camera.WorldToScreenPoint(target.transform.position) : mousePosition;
            SetMousePosition(new Vector3(point.x, point.y, 0f));
            worldPointer = target;
        }

        /// <summary>The object of the world the pointer is over, if it is still there and active.</summary>
        internal static GameObject WorldPointer
        {
            get { return worldPointer != null && worldPointer.activeInHierarchy ? worldPointer : null; }
        }

        /// <summary>Turns the mouse wheel by so many notches (up is positive) in the next frame.</summary>
        public static void ScrollWheel(float notches)
        {
            pendingScroll += notches;
        }

        /// <summary>Sets the size the game is shown at, and the one mode the display offers.</summary>
        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.displayModes = new[] { new Resolution { width = width, height = height, refreshRate = Screen.refreshRate } };
        }

        /// <summary>Clicks an object with the left button, as the event system does: the pointer enters it (and its parents),
        /// then the press, release and click go to the handlers found on it or up its parents. True if something took
        /// the press or the click. The pointer stays over the object.</summary>
        public static bool Click(GameObject target)
        {
            PointerEventData data = NewPointerEventData();
            MovePointerTo(target, data);
            worldPointer = null;

            GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }
            ExecuteEvents.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            }
            return pressed != null;
        }

        /// <summary>Types text into the object's InputField: it takes the focus for a frame, its text is replaced as the characters
        /// come (onValueChanged for each change), then the typing ends (onEndEdit). False if the object has no active,
        /// interactable InputField.</summary>
        public static bool TypeText(GameObject target, string text)
        {
            InputField field = target == null ? null : target.GetComponent<InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable())
            {
                return false;
            }
            // A click into the field focuses it a frame before the first character, as a person types.
            field.ActivateInputField();
            RunFrame();
            field.Type(text ?? string.Empty);
            return true;
        }

        /// <summary>The object the pointer is over, if it is still there and active.</summary>
        internal static GameObject PointerOver
        {
            get { return pointerEnter != null && pointerEnter.activeInHierarchy ? pointerEnter : null; }
        }

        private static PointerEventData NewPointerEventData()
        {
            return new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = mousePosition
            };
        }

        // The pointer leaves the objects it was over that are not above the new one, and enters the new one and its
        // parents that it was not over yet, as the event system does.
        private static void MovePointerTo(GameObject target, PointerEventData data)
        {
            if (target != null && target == pointerEnter)
            {
                return;
            }
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            foreach (GameObject left in hovered.ToArray())
            {
                if (!chain.Contains(left))
                {
                    hovered.Remove(left);
                    ExecuteEvents.Execute<IPointerExitHandler>(left, h => h.OnPointerExit(data));
                }
            }
            pointerEnter = target;
            foreach (GameObject entered in chain)
            {
                if (!hovered.Contains(entered))
                {
                    hovered.Add(entered);
                    ExecuteEvents.Execute<IPointerEnterHandler>(entered, h => h.OnPointerEnter(data));
                }
            }
        }

        static partial void BeginInputFrame()
        {
            HashSet<KeyCode> now = new HashSet<KeyCode>(pressedKeys);
            now.UnionWith(heldKeys);
            Input.up.Clear();
            Input.down.Clear();
            foreach (KeyCode key in Input.held)
            {
                if (!now.Contains(key))
                {
                    Input.up.Add(key);
                }
            }
            foreach (KeyCode key in now)
            {
                if (pressedKeys.Contains(key) || !Input.held.Contains(key))
                {
                    Input.down.Add(key);
                }
            }
            Input.held.Clear();
            Input.held.UnionWith(now);
            pressedKeys.Clear();

            Input.position = mousePosition;
            Input.positionDelta = mousePosition - lastFrameMousePosition;
            lastFrameMousePosition = mousePosition;
            Input.scroll = pendingScroll;
            pendingScroll = 0f;

            // The layouts marked during the last frame, which the engine rebuilds before drawing it.
            LayoutRebuilder.RebuildMarked();
        }

        static partial void ResetInput()
        {
            pressedKeys.Clear();
            heldKeys.Clear();
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            mousePosition = Vector3.zero;
            lastFrameMousePosition = Vector3.zero;
            Input.position = Vector3.zero;
            Input.positionDelta = Vector3.zero;
            Input.scroll = 0f;
            pendingScroll = 0f;
            pointerEnter = null;
            hovered.Clear();
            worldPointer = null;
            LayoutRebuilder.Clear();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Screen.refreshRate = Screen.DefaultRefreshRate;
            SetScreenSize(Screen.DefaultWidth, Screen.DefaultHeight);
        }
    }
}
