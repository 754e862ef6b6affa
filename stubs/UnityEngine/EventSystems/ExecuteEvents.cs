// Part of the engine stand-in (replaces Unity): sends an event to the handlers on an object, or up its hierarchy, as the event system does.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    internal static class ExecuteEvents
    {
        // The enabled handlers of that kind on the object, in component order.
        private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component is T && (behaviour == null || behaviour.isActiveAndEnabled))
                {
                    handlers.Add((T)(object)component);
                }
            }
            return handlers;
        }

        internal static bool CanHandle<T>(GameObject target) where T : IEventSystemHandler
        {
            return Handlers<T>(target).Count > 0;
        }

        /// <summary>Calls every handler of that kind on the object.</summary>
        internal static void Execute<T>(GameObject target, Action<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>The object itself or its nearest parent that handles that kind of event.</summary>
        internal static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (CanHandle<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Sends the event to the nearest object up the hierarchy that handles it, and returns that object.</summary>
        internal static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> functor) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
            {
                Execute(handler, functor);
            }
            return handler;
        }
    }
}
