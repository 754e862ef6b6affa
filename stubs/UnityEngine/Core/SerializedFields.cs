// Part of the engine stand-in (replaces Unity): which fields the engine serializes, the empty values it gives them, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        private static bool IsSystemType(Type t)
        {
            return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"));
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface
                && !IsSystemType(t) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>Whether the engine serializes a field of this type.</summary>
        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t))
            {
                Type element = ElementType(t);
                return !element.IsArray && !IsList(element) && IsSerializableType(element);
            }
            return IsSerializableClass(t);
        }

        /// <summary>The instance fields the engine serializes: public or [SerializeField], not [NonSerialized], of a serializable type.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (!fieldCache.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && IsSerializableType(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        private static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        /// <summary>Gives the serialized fields that the engine never leaves null an empty value: strings, arrays, lists and serializable classes.</summary>
        internal static void FillDefaults(object target)
        {
            FillDefaults(target, 0);
        }

        private static void FillDefaults(object target, int depth)
        {
            if (depth > MaxDepth)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string))
                    {
                        value = string.Empty;
                    }
                    else if (t.IsArray)
                    {
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    }
                    else if (IsList(t) || IsSerializableClass(t))
                    {
                        value = NewInstance(t);
                    }
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
                if (value != null && IsSerializableClass(t))
                {
                    // A struct is filled in its boxed copy, which is then written back.
                    FillDefaults(value, depth + 1);
                    if (t.IsValueType)
                    {
                        f.SetValue(target, value);
                    }
                }
                else if (value is IList && IsSerializableClass(ElementType(t)) && !ElementType(t).IsValueType)
                {
                    IList list = (IList)value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null)
                        {
                            list[i] = NewInstance(ElementType(t));
                        }
                        FillDefaults(list[i], depth + 1);
                    }
                }
            }
        }

        /// <summary>Copies the serialized fields; references to objects inside the copied hierarchy point at their copies.</summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object copy;
                return map.TryGetValue(unityObject, out copy) ? copy : unityObject;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || depth > MaxDepth)
            {
                return value;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CloneValue(source.GetValue(i), map, depth + 1), i);
                }
                return array;
            }
            if (IsList(t))
            {
                IList list = (IList)NewInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CloneValue(item, map, depth + 1));
                }
                return list;
            }
            if (IsSerializableClass(t))
            {
                // A boxed struct from GetValue is already a copy of its own.
                object copy = t.IsValueType ? value : NewInstance(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }

    /// <summary>Object.Instantiate: copies an object, or a GameObject with its whole hierarchy.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                SerializedFields.CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    Messages.SendAssetAwake((ScriptableObject)copy);
                }
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Runtime.deferAwake++;
            GameObject root;
            try
            {
                root = CloneHierarchy(sourceRoot, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component)
                    {
                        SerializedFields.CopyFields(pair.Key, pair.Value, map);
                    }
                }
                root.name = sourceRoot.name + "(Clone)";
                if (parent != null)
                {
                    root.transform.SetParent(parent, worldPositionStays);
                }
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                Runtime.deferAwake--;
            }
            Runtime.FlushDeferredAwake();
            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = source.transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            copy.activeSelfValue = source.activeSelfValue;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.ToArray())
            {
                if (component is Transform || component.isDestroyed)
                {
                    continue;
                }
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                if (component is Behaviour)
                {
                    ((Behaviour)componentCopy).enabledValue = ((Behaviour)component).enabledValue;
                }
                copy.AttachComponent(componentCopy);
                map[component] = componentCopy;
                Runtime.OnComponentAdded(componentCopy);
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }
}
