using UnityEngine;

/// <summary>
/// Marks a list indexed by HistoryEvents.EventType, so that the inspector names each entry after
/// its event type.
/// </summary>
public class EventIconTypeAttribute : PropertyAttribute
{
}
