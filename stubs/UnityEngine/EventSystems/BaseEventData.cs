// Part of the engine stand-in (replaces Unity): the data sent with an event of the event system.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
}
