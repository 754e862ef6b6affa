// Part of the engine stand-in (replaces Unity): the data sent with a pointer event.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }

        /// <summary>Where the pointer is on the screen.</summary>
        public Vector2 position { get; set; }

        /// <summary>The object being dragged.</summary>
        public GameObject pointerDrag { get; set; }
    }
}
