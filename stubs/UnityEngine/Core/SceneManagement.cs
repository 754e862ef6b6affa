// Part of the engine stand-in (replaces Unity): scenes, loaded from the builders that the host registers per build index.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int handle;

        internal Scene(int handle) { this.handle = handle; }

        internal int Handle { get { return handle; } }

        private SceneManager.Record Record
        {
            get
            {
                int h = handle;
                return SceneManager.loaded.FirstOrDefault(r => r.handle == h);
            }
        }

        public string name { get { return Record?.name; } }

        public int buildIndex { get { return Record?.buildIndex ?? -1; } }

        public bool isLoaded { get { return Record != null; } }

        public bool IsValid() { return Record != null; }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Runtime.LiveObjects().Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal sealed class Record
        {
            public int handle;
            public string name;
            public int buildIndex;
        }

        internal sealed class Registered
        {
            public string name;
            public Action build;
        }

        private sealed class Operation
        {
            public AsyncOperation op;
            public int buildIndex;
            public LoadSceneMode mode;
            public bool unload;
        }

        internal static readonly Dictionary<int, Registered> registered = new Dictionary<int, Registered>();
        internal static readonly List<Record> loaded = new List<Record>();
        private static readonly List<Operation> queue = new List<Operation>();
        private static int nextHandle = 2;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount { get { return loaded.Count; } }

        public static int sceneCountInBuildSettings { get { return registered.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene(loaded[index].handle); }

        public static Scene GetActiveScene() { return new Scene(Runtime.activeSceneHandle); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Runtime.activeSceneHandle = scene.Handle;
            return true;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            Record r = loaded.FirstOrDefault(x => x.buildIndex == buildIndex);
            return new Scene(r == null ? 0 : r.handle);
        }

        private static int IndexOf(string sceneName)
        {
            foreach (KeyValuePair<int, Registered> pair in registered)
            {
                if (pair.Value.name == sceneName)
                {
                    return pair.Key;
                }
            }
            throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
        }

        // Like the engine, a load completes in the next frame.
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneBuildIndex, mode);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(IndexOf(sceneName), mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!registered.ContainsKey(sceneBuildIndex))
            {
                throw new ArgumentException("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
            }
            Operation operation = new Operation { op = new AsyncOperation(), buildIndex = sceneBuildIndex, mode = mode };
            queue.Add(operation);
            return operation.op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(IndexOf(sceneName), mode);
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            // Nothing here checks whether the index is loaded or whether other scenes would
            // remain. An index that is not loaded completes doing nothing, and the only loaded
            // scene is unloaded, leaving none loaded. Unity instead rejects an invalid scene and
            // won't unload the last loaded one.
            Operation operation = new Operation { op = new AsyncOperation(), buildIndex = sceneBuildIndex, unload = true };
            queue.Add(operation);
            return operation.op;
        }

        /// <summary>Carries out the loads and unloads asked for before this frame.</summary>
        internal static void ProcessQueue()
        {
            foreach (Operation operation in queue.ToArray())
            {
                if (!operation.unload && !operation.op.allowSceneActivation)
                {
                    operation.op.progressValue = 0.9f;
                    continue;
                }
                queue.Remove(operation);
                if (operation.unload)
                {
                    Unload(operation.buildIndex);
                }
                else
                {
                    Load(operation.buildIndex, operation.mode);
                }
                operation.op.Complete();
            }
        }

        internal static Scene Load(int buildIndex, LoadSceneMode mode)
        {
            Registered scene = registered[buildIndex];
            if (mode == LoadSceneMode.Single)
            {
                Runtime.DestroyScene(0);
                loaded.Clear();
            }
            Record record = new Record { handle = nextHandle++, name = scene.name, buildIndex = buildIndex };
            loaded.Add(record);
            if (mode == LoadSceneMode.Single)
            {
                Runtime.activeSceneHandle = record.handle;
            }
            Runtime.buildingSceneHandle = record.handle;
            Runtime.deferAwake++;
            try
            {
                scene.build();
            }
            finally
            {
                Runtime.deferAwake--;
                Runtime.buildingSceneHandle = 0;
            }
            Runtime.FlushDeferredAwake();
            sceneLoaded?.Invoke(new Scene(record.handle), mode);
            return new Scene(record.handle);
        }

        private static void Unload(int buildIndex)
        {
            Record record = loaded.FirstOrDefault(r => r.buildIndex == buildIndex);
            if (record == null)
            {
                return;
            }
            Runtime.DestroyScene(record.handle);
            loaded.Remove(record);
            if (Runtime.activeSceneHandle == record.handle && loaded.Count > 0)
            {
                Runtime.activeSceneHandle = loaded[0].handle;
            }
        }

        internal static void Clear()
        {
            queue.Clear();
            loaded.Clear();
            sceneLoaded = null;
        }
    }

    public static class SceneUtility
    {
        // The stand-in's scenes have no asset file: the path is the registered scene's name, or empty.
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            SceneManager.Registered scene;
            return SceneManager.registered.TryGetValue(buildIndex, out scene) ? scene.name : "";
        }
    }
}
