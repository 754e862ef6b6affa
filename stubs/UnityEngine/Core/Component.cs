// Part of the engine stand-in (replaces Unity): Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return gameObjectValue; } }

        public Transform transform { get { return gameObjectValue.transform; } }

        public string tag
        {
            get { return gameObjectValue.tag; }
            set { gameObjectValue.tag = value; }
        }

        internal override string GetObjectName() { return gameObjectValue != null ? gameObjectValue.name : base.GetObjectName(); }

        internal override void SetObjectName(string value)
        {
            if (gameObjectValue != null) { gameObjectValue.name = value; } else { base.SetObjectName(value); }
        }

        /// <summary>
        /// The strings are compared as they stand, so a tag that is not defined just gives false
        /// here; Unity reports such a tag as an error.
        /// </summary>
        public bool CompareTag(string tag) { return gameObjectValue.tag == tag; }

        public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectValue.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return gameObjectValue.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { gameObjectValue.GetComponents(results); }
        public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return gameObjectValue.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return gameObjectValue.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { gameObjectValue.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObjectValue.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return gameObjectValue.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return gameObjectValue.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return gameObjectValue.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObjectValue.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                Runtime.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && !isDestroyed && gameObjectValue.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // The engine's messages found on this script's type, bound to this instance once it is awoken.
        internal Messages.Bound messages;
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        // Coroutines -----------------------------------------------------------------------

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (isDestroyed || !gameObjectValue.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Messages.CallForCoroutine(this, methodName, value);
            if (isDestroyed || !gameObjectValue.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        // Invoke ---------------------------------------------------------------------------

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time); }
    }
}
