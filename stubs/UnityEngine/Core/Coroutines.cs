// Part of the engine stand-in (replaces Unity): coroutines, their yield instructions, AsyncOperation and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float waitUntil;
        public WaitForSecondsRealtime(float time) { waitUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < waitUntil; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool allowActivation = true;
        internal float progressValue;
        internal bool done;
        // Runs when the operation may finish; the operation is done once it has run.
        internal Action finish;

        public bool isDone { get { return done; } }

        public float progress { get { return done ? 1f : progressValue; } }

        /// <summary>
        /// Only stored and read back in this stub; in Unity the priority sets the order in which
        /// pending async operations are carried out.
        /// </summary>
        public int priority { get; set; }

        public bool allowSceneActivation
        {
            get { return allowActivation; }
            set { allowActivation = value; }
        }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            done = true;
            progressValue = 1f;
            completed?.Invoke(this);
        }
    }

    /// <summary>Runs the coroutines of every MonoBehaviour, as the engine does each frame.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            // Like the engine, the routine runs at once up to its first yield.
            if (!Step(coroutine))
            {
                running.Add(coroutine);
            }
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.owner == owner)
            {
                coroutine.done = true;
                running.Remove(coroutine);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.owner == owner && c.stack.Count > 0 && c.stack.ToArray()[c.stack.Count - 1] == routine)
                {
                    Stop(owner, c);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    Stop(owner, c);
                }
            }
        }

        /// <summary>Resumes the coroutines whose wait is over; endOfFrame picks those waiting for the end of the frame.</summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || !Object.IsAlive(c.owner) || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    running.Remove(c);
                    continue;
                }
                if ((c.waitingOn is WaitForEndOfFrame) != endOfFrame || !Ready(c))
                {
                    continue;
                }
                if (Step(c))
                {
                    running.Remove(c);
                }
            }
        }

        private static bool Ready(Coroutine c)
        {
            object wait = c.waitingOn;
            if (wait is WaitForSeconds)
            {
                return Time.time >= c.resumeAt;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).done;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            return true;
        }

        /// <summary>Runs the coroutine to its next yield; true when it has finished.</summary>
        private static bool Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    c.done = true;
                    return true;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        break;
                    }
                    // As in the engine, the routine that waited on a nested one goes on in a later frame.
                    c.waitingOn = null;
                    return false;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    c.stack.Push((IEnumerator)yielded);
                    continue;
                }
                c.waitingOn = yielded;
                if (yielded is WaitForSeconds)
                {
                    c.resumeAt = Time.time + ((WaitForSeconds)yielded).seconds;
                }
                return false;
            }
            c.done = true;
            return true;
        }
    }

    /// <summary>MonoBehaviour.Invoke: calls a method by name after a delay in scaled time.</summary>
    internal static class Invokes
    {
        private class Pending
        {
            public MonoBehaviour owner;
            public string methodName;
            public float at;
        }

        private static readonly List<Pending> pending = new List<Pending>();

        internal static void Clear() { pending.Clear(); }

        internal static void Add(MonoBehaviour owner, string methodName, float time)
        {
            pending.Add(new Pending { owner = owner, methodName = methodName, at = Time.time + time });
        }

        internal static void Run()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (!Object.IsAlive(p.owner))
                {
                    pending.Remove(p);
                    continue;
                }
                if (Time.time < p.at)
                {
                    continue;
                }
                pending.Remove(p);
                Messages.Send(p.owner, p.methodName, null);
            }
        }
    }
}
