// Part of the engine stand-in (replaces Unity): the base of every engine object, with the engine's null semantics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int nextInstanceId;

        private readonly int instanceId = --nextInstanceId;
        private string objectName = string.Empty;

        // Set once the object is destroyed: from then on it compares equal to null, as in the engine.
        internal bool isDestroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName() { return objectName; }
        internal virtual void SetObjectName(string value) { objectName = value ?? string.Empty; }

        public int GetInstanceID() { return instanceId; }

        public override int GetHashCode() { return instanceId; }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (otherObject == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == otherObject;
        }

        public override string ToString()
        {
            return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.isDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x);
            bool yAlive = IsAlive(y);
            if (!xAlive || !yAlive)
            {
                return xAlive == yAlive;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        // Instantiate ----------------------------------------------------------------------

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        // Destroy --------------------------------------------------------------------------

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            Runtime.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj))
            {
                Runtime.DestroyNow(obj);
            }
        }

        /// <summary>
        /// The allowDestroyingAssets flag is ignored in this stub. Unity refuses to destroy an
        /// asset, with an error, unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyImmediate(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.sceneHandle = Runtime.DontDestroyOnLoadScene;
            }
        }

        // Find -----------------------------------------------------------------------------

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return (T)Runtime.FindObjects(typeof(T), includeInactive).FirstOrDefault();
        }

        public static Object FindObjectOfType(Type type)
        {
            return Runtime.FindObjects(type, false).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Runtime.FindObjects(typeof(T), false).Cast<T>().ToArray();
        }

        // An array of the type asked for, as the engine gives.
        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] found = Runtime.FindObjects(type, false).ToArray();
            Object[] result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }
    }
}
