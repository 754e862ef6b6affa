// Part of the engine stand-in (replaces Unity): finds and calls a script's messages (Awake, Update, ...) by reflection, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal sealed class TypeMessages
        {
            public MethodInfo awake, onEnable, start, update, lateUpdate, onDisable, onDestroy, onApplicationQuit, onAnimatorMove;
        }

        /// <summary>The messages of one script, bound to it.</summary>
        internal sealed class Bound
        {
            public TypeMessages methods;
            public Action update, lateUpdate;
        }

        private static readonly Dictionary<Type, TypeMessages> cache = new Dictionary<Type, TypeMessages>();

        // The most derived parameterless method of that name, whatever its access.
        private static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        internal static TypeMessages For(Type type)
        {
            TypeMessages m;
            if (!cache.TryGetValue(type, out m))
            {
                m = new TypeMessages
                {
                    awake = Find(type, "Awake"),
                    onEnable = Find(type, "OnEnable"),
                    start = Find(type, "Start"),
                    update = Find(type, "Update"),
                    lateUpdate = Find(type, "LateUpdate"),
                    onDisable = Find(type, "OnDisable"),
                    onDestroy = Find(type, "OnDestroy"),
                    onApplicationQuit = Find(type, "OnApplicationQuit"),
                    onAnimatorMove = Find(type, "OnAnimatorMove")
                };
                cache[type] = m;
            }
            return m;
        }

        internal static Bound Bind(MonoBehaviour mb)
        {
            TypeMessages m = For(mb.GetType());
            return new Bound
            {
                methods = m,
                update = m.update == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), mb, m.update),
                lateUpdate = m.lateUpdate == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), mb, m.lateUpdate)
            };
        }

        /// <summary>Calls a message; an exception is logged and the frame goes on, as in the engine.</summary>
        internal static object Call(Object target, MethodInfo method, object[] args = null)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        internal static void Call(Object target, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
        }

        /// <summary>Start may be a coroutine: then it runs as one.</summary>
        internal static void SendStart(MonoBehaviour mb)
        {
            IEnumerator routine = Call(mb, mb.messages.methods.start) as IEnumerator;
            if (routine != null && Object.IsAlive(mb) && mb.gameObject.activeInHierarchy)
            {
                Coroutines.Start(mb, routine, "Start");
            }
        }

        private static MethodInfo FindByName(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        /// <summary>Calls a method by name, with the value if it takes one; false if there is none.</summary>
        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindByName(mb.GetType(), name, 1);
            if (m != null)
            {
                Call(mb, m, new[] { value });
                return true;
            }
            m = FindByName(mb.GetType(), name, 0);
            if (m != null)
            {
                Call(mb, m);
                return true;
            }
            return false;
        }

        internal static IEnumerator CallForCoroutine(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindByName(mb.GetType(), name, value == null ? 0 : 1) ?? FindByName(mb.GetType(), name, 1);
            if (m == null)
            {
                throw new MissingMethodException(mb.GetType().Name, name);
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return (IEnumerator)m.Invoke(mb, args);
        }

        internal static void SendAssetAwake(ScriptableObject asset)
        {
            Call(asset, Find(asset.GetType(), "Awake"));
            Call(asset, Find(asset.GetType(), "OnEnable"));
        }

        internal static void SendAssetDestroy(ScriptableObject asset)
        {
            Call(asset, Find(asset.GetType(), "OnDisable"));
            Call(asset, Find(asset.GetType(), "OnDestroy"));
        }
    }
}
