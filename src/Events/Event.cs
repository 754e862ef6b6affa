/*
 * Declares empty subclasses of UnityEvent taking zero to four arguments in the Events namespace;
 * they add no members.
 */
using UnityEngine.Events;
using Events;

namespace Events
{
    public class Event : UnityEvent
    {

    }
    public class Event<T1> : UnityEvent<T1>
    {
    }
    public class Event<T1, T2> : UnityEvent<T1, T2>
    {
    }
    public class Event<T1, T2, T3> : UnityEvent<T1, T2, T3>
    {
    }
    public class Event<T1, T2, T3, T4> : UnityEvent<T1, T2, T3, T4>
    {
    }
}
