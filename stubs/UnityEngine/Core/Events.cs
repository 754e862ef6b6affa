// Part of the engine stand-in (replaces Unity): UnityEvent and UnityAction with their generic forms.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>A listener set up with the scene (the host's wiring): kept through Instantiate, pointing at the copy.</summary>
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField]
        internal Object m_Target;
        [SerializeField]
        internal string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [NonSerialized]
        private List<Delegate> listeners = new List<Delegate>();

        private List<Delegate> Listeners
        {
            get { return listeners ?? (listeners = new List<Delegate>()); }
        }

        internal void AddPersistentCall(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        }

        protected void AddDelegate(Delegate listener) { Listeners.Add(listener); }

        protected void RemoveDelegate(Delegate listener) { Listeners.Remove(listener); }

        public void RemoveAllListeners() { Listeners.Clear(); }

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null)
                {
                    continue;
                }
                // Persistent calls here keep only a target and a method name, pick a method by
                // parameter count alone, and always run. Unity's persistent calls also carry a
                // call state that can turn them off, and an argument mode with a fixed argument,
                // and they bind by parameter types.
                MethodInfo method = FindMethod(call.m_Target.GetType(), call.m_MethodName, args.Length)
                    ?? FindMethod(call.m_Target.GetType(), call.m_MethodName, 0);
                if (method != null)
                {
                    Rethrow(() => method.Invoke(call.m_Target, method.GetParameters().Length == 0 ? null : args));
                }
            }
            foreach (Delegate listener in Listeners.ToArray())
            {
                Rethrow(() => listener.DynamicInvoke(args));
            }
        }

        // A listener's exception reaches the caller of Invoke as it was thrown.
        private static void Rethrow(Func<object> call)
        {
            try
            {
                call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(new object[] { arg0, arg1, arg2 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { InvokeAll(new object[] { arg0, arg1, arg2, arg3 }); }
    }
}
