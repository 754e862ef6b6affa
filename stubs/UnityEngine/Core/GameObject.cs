// Part of the engine stand-in (replaces Unity): GameObject, with its components, hierarchy, active state, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal int sceneHandle;
        // A prefab or other asset: never in a scene, never awoken, never found or updated.
        internal bool isAsset;
        private Transform transformValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Runtime.buildingAssets > 0;
            sceneHandle = isAsset ? 0 : Runtime.CreationSceneHandle;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            transformValue = rect ? new RectTransform() : new Transform();
            AttachComponent(transformValue);
            Runtime.Register(this);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform { get { return transformValue; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted as a tag in this stub. In Unity, setting a tag that is not
        /// defined in the project's tag list throws a UnityException.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is kept as the layer in this stub. Unity allows only layers 0 to 31 and logs an
        /// error for a value outside that range.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue || isDestroyed)
                {
                    return false;
                }
                Transform parent = transformValue.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get { return Runtime.SceneOf(transformValue.root.gameObject); }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            Runtime.OnActiveChanged(this, wasActive);
        }

        internal void AttachComponent(Component component)
        {
            component.gameObjectValue = this;
            components.Add(component);
        }

        internal void ReplaceTransform(Transform newTransform)
        {
            int index = components.IndexOf(transformValue);
            newTransform.gameObjectValue = this;
            newTransform.CopyFrom(transformValue);
            components[index] = newTransform;
            transformValue.isDestroyed = true;
            transformValue = newTransform;
        }

        // Components -----------------------------------------------------------------------

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(RectTransform).IsAssignableFrom(componentType))
            {
                if (!(transformValue is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return transformValue;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return transformValue;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true))
            {
                Component existing = GetComponent(componentType);
                if (existing != null)
                {
                    return existing;
                }
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            SerializedFields.FillDefaults(component);
            AttachComponent(component);
            Runtime.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.isDestroyed && c is T).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Hierarchy(includeInactive))
            {
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Hierarchy(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    result.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return result.ToArray();
        }

        // This object and its descendants, depth first; inactive ones (and what is under them) only if asked.
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in transformValue.children.ToArray())
            {
                foreach (GameObject go in child.gameObject.Hierarchy(includeInactive))
                {
                    yield return go;
                }
            }
        }

        // Find -----------------------------------------------------------------------------

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                string rootName = path.Split('/')[0];
                foreach (GameObject root in Runtime.LiveObjects().Where(g => g.transform.parent == null && g.name == rootName && g.activeInHierarchy))
                {
                    Transform found = path.Length > rootName.Length ? root.transform.Find(path.Substring(rootName.Length + 1)) : root.transform;
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            return Runtime.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub. Unity throws a UnityException for an
        /// undefined tag, both here and in FindGameObjectsWithTag below.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Runtime.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Runtime.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

    }
}
