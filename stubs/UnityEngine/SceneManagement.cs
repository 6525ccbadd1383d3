// Stand-in for UnityEngine.SceneManagement: a scene is loaded by name over a few frames (an AsyncOperation with
// progress and allowSceneActivation) and unloaded (its objects destroyed, but those kept by DontDestroyOnLoad).
// A scene holds no content of its own: objects created while it loads, or in its sceneLoaded callback, belong
// to it. The host creates a scene's objects from sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        private SceneManager.SceneData Data { get { return SceneManager.Data(handle); } }
        public string name { get { return Data?.name; } }
        public string path { get { return Data == null ? null : "Assets/Scenes/" + Data.name + ".unity"; } }
        public bool isLoaded { get { return Data != null && Data.loaded; } }
        public int buildIndex { get { return Data == null ? -1 : Data.buildIndex; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return Data != null; }
        public int GetHandle() { return handle; }
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return HostPlayer.AllGameObjects().Where(g => g.transform.parent == null && g.sceneValue.handle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public int handle;
            public string name;
            public bool loaded;
            public int buildIndex;
        }

        /// <summary>Frames a scene load takes before it reaches 0.9.</summary>
        public static int LoadFrames = 3;

        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly List<(AsyncOperation op, SceneData data, LoadSceneMode mode, int frames, bool unload)> ops = new List<(AsyncOperation, SceneData, LoadSceneMode, int, bool)>();
        private static int nextHandle = 1;
        private static SceneData active;
        private static SceneData creating;
        private static SceneData dontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData Data(int handle) { return handle == 0 ? null : scenes.FirstOrDefault(s => s.handle == handle) ?? (dontDestroy != null && dontDestroy.handle == handle ? dontDestroy : null); }
        internal static Scene dontDestroyScene
        {
            get
            {
                if (dontDestroy == null) dontDestroy = new SceneData { handle = nextHandle++, name = "DontDestroyOnLoad", loaded = true, buildIndex = -1 };
                return new Scene(dontDestroy.handle);
            }
        }
        internal static Scene CreationScene
        {
            get
            {
                if (creating != null) return new Scene(creating.handle);
                if (active == null) active = AddScene("Untitled", true);
                return new Scene(active.handle);
            }
        }

        private static SceneData AddScene(string name, bool loaded)
        {
            var d = new SceneData { handle = nextHandle++, name = name, loaded = loaded, buildIndex = scenes.Count };
            scenes.Add(d);
            return d;
        }

        internal static void ResetAll()
        {
            scenes.Clear(); ops.Clear(); active = null; creating = null; dontDestroy = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }

        public static int sceneCount { get { return scenes.Count; } }
        public static int sceneCountInBuildSettings { get { return scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(CreationSceneActive().handle); }
        private static SceneData CreationSceneActive() { if (active == null) active = AddScene("Untitled", true); return active; }
        public static Scene GetSceneAt(int index) { return new Scene(scenes[index].handle); }
        public static Scene GetSceneByName(string name)
        {
            var d = scenes.FirstOrDefault(s => s.name == name);
            return new Scene(d == null ? 0 : d.handle);
        }
        public static bool SetActiveScene(Scene scene)
        {
            var d = Data(scene.handle);
            if (d == null || !d.loaded) return false;
            var prev = active;
            active = d;
            activeSceneChanged?.Invoke(new Scene(prev == null ? 0 : prev.handle), scene);
            return true;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            ops.Add((op, new SceneData { name = sceneName }, mode, 0, false));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = Data(scene.handle);
            if (d == null || !scenes.Contains(d)) return null;
            var op = new AsyncOperation();
            ops.Add((op, d, LoadSceneMode.Additive, 0, true));
            return op;
        }
        [Obsolete] public static bool UnloadScene(string sceneName) { var d = scenes.FirstOrDefault(s => s.name == sceneName); if (d == null) return false; Unload(d); return true; }

        // One frame of the loader: each operation moves on; a load past 0.9 activates when allowed.
        internal static void Tick()
        {
            foreach (var entry in ops.ToList())
            {
                int i = ops.IndexOf(entry);
                if (i < 0) continue;
                var (op, data, mode, frames, unload) = entry;
                if (unload)
                {
                    ops.RemoveAt(i);
                    Unload(data);
                    op.Complete();
                    continue;
                }
                frames++;
                op.progress = Math.Min(0.9f, 0.9f * frames / Math.Max(1, LoadFrames));
                ops[i] = (op, data, mode, frames, false);
                if (frames < LoadFrames || !op.allowSceneActivation) continue;
                ops.RemoveAt(i);
                Activate(data, mode);
                op.Complete();
            }
        }

        private static void Activate(SceneData data, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToList()) Unload(s);
            data.handle = nextHandle++;
            data.loaded = true;
            data.buildIndex = scenes.Count;
            scenes.Add(data);
            if (mode == LoadSceneMode.Single || active == null) active = data;
            Time.levelLoadTime = Time.time;
            var prevCreating = creating;
            creating = data;
            try { sceneLoaded?.Invoke(new Scene(data.handle), mode); }
            finally { creating = prevCreating; }
        }

        private static void Unload(SceneData d)
        {
            var scene = new Scene(d.handle);
            foreach (GameObject go in scene.GetRootGameObjects()) HostPlayer.DestroyNow(go);
            d.loaded = false;
            scenes.Remove(d);
            if (active == d) active = scenes.FirstOrDefault();
            sceneUnloaded?.Invoke(scene);
        }
    }
}
