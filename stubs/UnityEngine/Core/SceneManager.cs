// The engine stand-in: SceneManager. Scenes are not written, so a scene loads empty: loading destroys what
// is not DontDestroyOnLoad (single mode), makes the scene active and raises sceneLoaded/activeSceneChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle { get { return m_Handle; } }
        public string name { get { return SceneManager.NameOf(m_Handle); } }
        public bool isLoaded { get { return SceneManager.IsLoaded(m_Handle); } }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        static readonly List<int> s_Loaded = new List<int>();
        static readonly List<Action> s_Pending = new List<Action>();
        static int s_Active, s_NextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void ResetScenes(string firstScene)
        {
            s_Names.Clear(); s_Loaded.Clear(); s_Pending.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            s_NextHandle = 0;
            s_Names[s_NextHandle++] = "DontDestroyOnLoad";
            s_Active = NewScene(firstScene);
        }

        static int NewScene(string name)
        {
            int h = s_NextHandle++;
            s_Names[h] = name;
            s_Loaded.Add(h);
            return h;
        }

        internal static string NameOf(int handle) { return s_Names.TryGetValue(handle, out var n) ? n : null; }
        internal static bool IsLoaded(int handle) { return s_Loaded.Contains(handle) || handle == Engine.DontDestroyScene; }

        public static Scene GetActiveScene() { return new Scene(s_Active); }
        public static Scene GetSceneByName(string name)
        {
            foreach (int h in s_Loaded) if (s_Names[h] == name) return new Scene(h);
            return new Scene(-1);
        }
        public static bool SetActiveScene(Scene scene)
        {
            if (!s_Loaded.Contains(scene.handle)) return false;
            var old = new Scene(s_Active);
            s_Active = scene.handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        /// <summary>
        /// Any name loads, as an empty scene, once ProcessPending runs the queued work. Unity
        /// instead logs an error and returns null for a scene that is not in the build settings.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add(() => { DoLoad(sceneName, mode); op.Finish(); });
            return op;
        }

        static void DoLoad(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in s_Loaded.ToList()) DoUnload(h);
            }
            int handle = NewScene(name);
            var scene = new Scene(handle);
            if (mode == LoadSceneMode.Single || s_Loaded.Count == 1)
            {
                var old = new Scene(s_Active);
                s_Active = handle;
                Time.LevelLoaded();
                sceneLoaded?.Invoke(scene, mode);
                activeSceneChanged?.Invoke(old, scene);
            }
            else sceneLoaded?.Invoke(scene, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        /// <summary>
        /// This queues the unload even when it is the only loaded scene left. Unity refuses to
        /// unload the last loaded scene and returns null.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            s_Pending.Add(() => { DoUnload(scene.handle); op.Finish(); });
            return op;
        }

        static void DoUnload(int handle)
        {
            if (!s_Loaded.Contains(handle)) return;
            Engine.DestroyScene(handle);
            s_Loaded.Remove(handle);
            sceneUnloaded?.Invoke(new Scene(handle));
            if (s_Active == handle && s_Loaded.Count > 0) s_Active = s_Loaded[0];
        }

        internal static void ProcessPending()
        {
            var work = s_Pending.ToList();
            s_Pending.Clear();
            foreach (var w in work) w();
        }
    }
}
