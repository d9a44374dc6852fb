// The engine stand-in: the driver that the host and the tests call. It owns the scene objects and runs
// the frame (Start before the first Update, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of
// frame, destruction) with a fixed frame time, so runs are repeatable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances the clock by exactly 1/30 of a second here, whereas Unity's frame
        /// time varies with the real time each frame takes.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        internal const int DontDestroyScene = 0;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<(Object obj, double at)> s_ToDestroy = new List<(Object, double)>();
        static readonly List<Exception> s_Exceptions = new List<Exception>();

        // Raised every frame after all Update calls (physics contacts subscribe here). Reset keeps it.
        public static event Action AfterUpdate;
        // Raised by Reset, so stand-ins with static state can clear it. Reset keeps it.
        public static event Action OnReset;

        // Exceptions thrown by game code during messages and coroutines; Unity logs them and goes on.
        public static IReadOnlyList<Exception> Exceptions { get { return s_Exceptions; } }

        static Engine() { Reset(); }

        public static void Reset(string firstScene = "Start")
        {
            foreach (var go in s_Objects.ToList()) MarkDestroyed(go);
            foreach (var so in s_ScriptableObjects.ToList()) so.m_Destroyed = true;
            s_Objects.Clear();
            s_ScriptableObjects.Clear();
            s_ToDestroy.Clear();
            s_Exceptions.Clear();
            Coroutines.Reset();
            Invokes.Reset();
            Time.ResetClock();
            // The random generator is seeded with 0 on each Reset, so every run draws the same
            // numbers, whereas Unity seeds it differently at each start.
            Random.InitState(0);
            SceneManager.ResetScenes(firstScene);
            Resources.ClearCache();
            PlayerPrefs.Reload();
            GameStatics.Restart();
            OnReset?.Invoke();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

        // Runs frames until the condition holds; false if it did not within maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
            return condition();
        }

        public static void Frame()
        {
            Time.Advance(FrameTime);
            // FixedUpdate runs exactly once per frame here, before pending Start calls and only on
            // scripts already started, whereas Unity runs it zero or more times per frame at its
            // own fixed step and calls Start before a script's first FixedUpdate.
            if (Time.timeScale > 0) ForEachBehaviour(mb => CallMessage(mb, "FixedUpdate"));
            RunPendingStarts();
            ForEachBehaviour(mb => CallMessage(mb, "Update"));
            Coroutines.Resume(false);
            Invokes.Run();
            AfterUpdate?.Invoke();
            ForEachBehaviour(mb => CallMessage(mb, "LateUpdate"));
            Coroutines.Resume(true);
            ProcessDestroyQueue();
            SceneManager.ProcessPending();
        }

        // The application quits: every active script gets OnApplicationQuit, as in Unity.
        public static void Quit()
        {
            Application.Quit();
            ForEachBehaviour(mb => CallMessage(mb, "OnApplicationQuit"));
        }

        internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(g => !g.m_Destroyed && !g.m_IsAsset).ToList(); }
        internal static IEnumerable<ScriptableObject> LiveScriptableObjects() { return s_ScriptableObjects.Where(s => !s.m_Destroyed).ToList(); }
        internal static int ActiveSceneHandle() { return SceneManager.GetActiveScene().handle; }

        internal static void Register(GameObject go) { if (!s_Objects.Contains(go)) s_Objects.Add(go); }
        internal static void RegisterScriptableObject(ScriptableObject so) { if (!s_ScriptableObjects.Contains(so)) s_ScriptableObjects.Add(so); }
        internal static void InitScriptableObject(ScriptableObject so)
        {
            CallPlain(so, "Awake");
            CallPlain(so, "OnEnable");
        }

        static void CallPlain(object target, string name)
        {
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { Call(null, () => m.Invoke(target, null)); return; }
            }
        }

        static void ForEachBehaviour(Action<MonoBehaviour> action)
        {
            foreach (var go in s_Objects.ToList())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToList())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Enabled && mb.m_Started && go.activeInHierarchy)
                        action(mb);
            }
        }

        static void CallMessage(MonoBehaviour mb, string name)
        {
            if (Messages.Has(mb, name)) Messages.Invoke(mb, name, null, false);
        }

        static void RunPendingStarts()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var pending = new List<MonoBehaviour>();
                foreach (var go in s_Objects.ToList())
                {
                    if (go.m_Destroyed || !go.activeInHierarchy) continue;
                    foreach (var c in go.m_Components.ToList())
                        if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && !mb.m_Started) pending.Add(mb);
                }
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    CallMessage(mb, "Start");
                }
            }
        }

        // ---- lifecycle ----
        internal static void ActivateNew(GameObject root)
        {
            foreach (var t in root.transform.SelfAndDescendants().ToList())
                if (t.gameObject.activeInHierarchy) OnBecameActive(t.gameObject);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) AwakeAndEnable(mb);
        }

        internal static void OnBecameActive(GameObject go)
        {
            foreach (var c in go.m_Components.ToList())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnabledCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_EnabledCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        internal static void OnBecameInactive(GameObject go)
        {
            foreach (var c in go.m_Components.ToList())
                if (c is MonoBehaviour mb && mb.m_EnabledCalled)
                {
                    mb.m_EnabledCalled = false;
                    Coroutines.StopAllOf(mb);
                    CallMessage(mb, "OnDisable");
                }
        }

        internal static void OnEnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObject == null || !mb.gameObject.activeInHierarchy || mb.m_Destroyed) return;
            if (mb.m_Enabled) AwakeAndEnable(mb);
            else if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; CallMessage(mb, "OnDisable"); }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (s_ToDestroy.Any(d => ReferenceEquals(d.obj, obj) && d.at <= Time.timeAsDouble + delay)) return;
            s_ToDestroy.Add((obj, Time.timeAsDouble + delay));
        }

        static void ProcessDestroyQueue()
        {
            foreach (var d in s_ToDestroy.ToList())
            {
                if (d.at > Time.timeAsDouble + 1e-6) continue;
                s_ToDestroy.Remove(d);
                if (!d.obj.m_Destroyed) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                    go.transform.m_Parent = null;
                    DestroyHierarchy(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject?.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    CallPlain(so, "OnDisable");
                    CallPlain(so, "OnDestroy");
                    so.m_Destroyed = true;
                    s_ScriptableObjects.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToList()) DestroyHierarchy(child.gameObject);
            foreach (var c in go.m_Components.ToList()) DestroyComponent(c);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; CallMessage(mb, "OnDisable"); }
                Coroutines.StopAllOf(mb);
                Invokes.Cancel(mb, null);
                if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        // Destroys every object of a scene that is unloaded (DontDestroyOnLoad objects stay).
        internal static void DestroyScene(int handle)
        {
            foreach (var go in s_Objects.ToList())
                if (!go.m_Destroyed && go.m_SceneHandle == handle && go.transform.m_Parent == null) DestroyNow(go);
        }

        // Runs game code; an exception is logged and kept, as Unity logs it and goes on.
        internal static void Call(Object context, Action action, Action onError = null)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                s_Exceptions.Add(e);
                Debug.LogException(e, context);
                onError?.Invoke();
            }
        }
    }
}
