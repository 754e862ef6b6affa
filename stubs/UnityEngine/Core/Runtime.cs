// Part of the engine stand-in (replaces Unity): the live objects and the player loop's bookkeeping behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal const int DontDestroyOnLoadScene = -1;

        internal static int buildingAssets;
        internal static int deferAwake;
        internal static int activeSceneHandle = 1;
        // While a scene is being built, the objects created go into it.
        internal static int buildingSceneHandle;

        private static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();

        internal static int CreationSceneHandle
        {
            get { return buildingSceneHandle != 0 ? buildingSceneHandle : activeSceneHandle; }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(g => !g.isDestroyed && !g.isAsset);
        }

        internal static Scene SceneOf(GameObject root)
        {
            return new Scene(root.isAsset ? 0 : root.sceneHandle);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveObjects().ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // Activation -----------------------------------------------------------------------

        internal static void OnComponentAdded(Component component)
        {
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb == null || mb.gameObject.isAsset)
            {
                return;
            }
            if (deferAwake > 0)
            {
                deferred.Add(mb);
            }
            else if (mb.gameObject.activeInHierarchy)
            {
                Activate(mb);
            }
        }

        internal static void FlushDeferredAwake()
        {
            if (deferAwake > 0)
            {
                return;
            }
            while (deferred.Count > 0)
            {
                MonoBehaviour[] batch = deferred.ToArray();
                deferred.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (Object.IsAlive(mb) && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy)
                    {
                        Activate(mb);
                    }
                }
            }
        }

        /// <summary>Awake (once), then OnEnable if the script is enabled, as when its object becomes active.</summary>
        private static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                mb.messages = Messages.Bind(mb);
                behaviours.Add(mb);
                Messages.Call(mb, mb.messages.methods.awake);
            }
            if (Object.IsAlive(mb) && mb.enabledValue && !mb.enableSent && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                Messages.Call(mb, mb.messages.methods.onEnable);
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Messages.Call(mb, mb.messages.methods.onDisable);
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || wasActive == go.activeInHierarchy)
            {
                return;
            }
            bool nowActive = !wasActive;
            foreach (GameObject each in Subtree(go))
            {
                foreach (MonoBehaviour mb in each.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!Object.IsAlive(mb))
                    {
                        continue;
                    }
                    if (!nowActive)
                    {
                        Deactivate(mb);
                    }
                    else if (deferAwake > 0)
                    {
                        deferred.Add(mb);
                    }
                    else if (each.activeInHierarchy)
                    {
                        Activate(mb);
                    }
                }
            }
        }

        // The object and the descendants whose own active flag is set.
        private static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelfValue)
                {
                    foreach (GameObject g in Subtree(child.gameObject))
                    {
                        yield return g;
                    }
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || !mb.awoken || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabledValue)
            {
                Activate(mb);
            }
            else if (mb.enableSent)
            {
                mb.enableSent = false;
                Messages.Call(mb, mb.messages.methods.onDisable);
            }
        }

        // Destroy --------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        /// <summary>Destroys what Destroy asked for and is due: at the end of the frame, as in the engine.</summary>
        internal static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, float> pending in pendingDestroy.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    pendingDestroy.Remove(pending);
                    if (Object.IsAlive(pending.Key))
                    {
                        DestroyNow(pending.Key);
                    }
                }
            }
            behaviours.RemoveAll(mb => mb.isDestroyed);
            objects.RemoveAll(go => go.isDestroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject)
            {
                GameObject go = (GameObject)obj;
                List<GameObject> all = go.Hierarchy(true).ToList();
                foreach (GameObject each in all)
                {
                    foreach (MonoBehaviour mb in each.components.OfType<MonoBehaviour>().ToArray())
                    {
                        Deactivate(mb);
                    }
                }
                // Every OnDestroy runs while the hierarchy's other components are still there, as in the engine.
                foreach (GameObject each in all)
                {
                    foreach (Component c in each.components.ToArray())
                    {
                        SendDestroy(c);
                    }
                }
                foreach (GameObject each in all)
                {
                    foreach (Component c in each.components)
                    {
                        c.isDestroyed = true;
                    }
                    each.isDestroyed = true;
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                if (c is MonoBehaviour)
                {
                    Deactivate((MonoBehaviour)c);
                }
                SendDestroy(c);
                c.isDestroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (obj is ScriptableObject)
            {
                Messages.SendAssetDestroy((ScriptableObject)obj);
                obj.isDestroyed = true;
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void SendDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken && !mb.isDestroyed)
            {
                Messages.Call(mb, mb.messages.methods.onDestroy);
            }
        }

        /// <summary>Destroys at once every object of the scene (all but the assets and what is kept across loads, when handle is 0).</summary>
        internal static void DestroyScene(int handle)
        {
            foreach (GameObject go in LiveObjects().ToArray())
            {
                int rootScene = go.transform.root.gameObject.sceneHandle;
                if (go.transform.parent == null && !go.isDestroyed
                    && (handle == 0 ? rootScene != DontDestroyOnLoadScene : rootScene == handle))
                {
                    DestroyNow(go);
                }
            }
            ProcessDestroys();
        }

        // Every scene object goes; the assets (prefabs) stay, as files of the game do.
        internal static void Clear()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.isDestroyed && !go.isAsset && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.RemoveAll(go => go.isDestroyed || !go.isAsset);
            behaviours.Clear();
            deferred.Clear();
            pendingDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            buildingAssets = 0;
            deferAwake = 0;
            buildingSceneHandle = 0;
            activeSceneHandle = 1;
        }
    }
}
