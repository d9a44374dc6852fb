// The engine stand-in: GameObject (components, active state, tags and layers, finders, messages by name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    /// <summary>
    /// Only three primitive shapes exist here; Unity's enum also has Cube, Plane and Quad.
    /// </summary>
    public enum PrimitiveType { Sphere, Capsule, Cylinder }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_SceneHandle = -1;
        internal bool m_IsAsset;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            Init(name, components.Contains(typeof(RectTransform)));
            AttachToScene(Engine.ActiveSceneHandle());
            foreach (var t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }
        GameObject(string name, bool rect, bool detached) { Init(name, rect); }

        void Init(string name, bool rect)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        // An object outside every scene (a prefab asset or a clone being built): no messages until attached.
        internal static GameObject CreateDetached(string name, bool rect) { return new GameObject(name, rect, true); }
        internal static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name, false, true);
            go.m_IsAsset = true;
            return go;
        }
        // A prefab asset as a test builds it (outside every scene; only its clones get messages).
        public static GameObject StandInPrefab(string name) { return CreateAsset(name); }

        internal void AttachToScene(int handle)
        {
            foreach (var t in transform.SelfAndDescendants())
            {
                t.gameObject.m_SceneHandle = handle;
                t.gameObject.m_IsAsset = false;
                Engine.Register(t.gameObject);
            }
        }
        internal void MoveToScene(int handle) { foreach (var t in transform.SelfAndDescendants()) t.gameObject.m_SceneHandle = handle; }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is accepted as a layer here, whereas Unity accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag here and CompareTag only compares strings, whereas Unity
        /// rejects tags that are not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && !m_IsAsset && m_SceneHandle >= 0 && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = transform.SelfAndDescendants().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
            m_ActiveSelf = value;
            if (m_IsAsset || m_SceneHandle < 0) return;
            if (value)
            {
                foreach (var t in transform.SelfAndDescendants())
                    if (t.gameObject.activeInHierarchy && !before.Contains(t.gameObject)) Engine.OnBecameActive(t.gameObject);
            }
            else
            {
                foreach (var g in before) if (!g.activeInHierarchy) Engine.OnBecameInactive(g);
            }
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
            {
                var rt = new RectTransform();
                rt.CopyFrom(m_Transform);
                m_Components[0] = rt;
                m_Transform = rt;
                return rt;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform)) return m_Transform;
            var c = (Component)Activator.CreateInstance(type, true);
            SerializedDefaults.Fill(c);
            c.m_GameObject = this;
            m_Components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (!m_IsAsset && m_SceneHandle >= 0) Engine.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            foreach (var t in transform.SelfAndDescendants())
            {
                var g = t.gameObject;
                if (!includeInactive && !g.IsActiveForSearch()) continue;
                list.AddRange(g.GetComponents(type));
            }
            return list.ToArray();
        }
        bool IsActiveForSearch() { return m_IsAsset || m_SceneHandle < 0 ? ActiveSelfChain() : activeInHierarchy; }
        bool ActiveSelfChain() { return m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.ActiveSelfChain()); }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false) { return GetComponentsInParent(type, includeInactive).FirstOrDefault(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (var t = transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.IsActiveForSearch()) list.AddRange(t.gameObject.GetComponents(type));
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in m_Components.ToList())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= Messages.Invoke(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored: each object is asked with DontRequireReceiver, so
            // no error is logged when nothing receives the message, whereas Unity logs one under
            // RequireReceiver.
            for (var t = transform; t != null; t = t.m_Parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- finders ----
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                string rootName = path.Split('/')[0];
                foreach (var go in Engine.SceneObjects())
                    if (go.transform.m_Parent == null && go.name == rootName && go.activeInHierarchy)
                    {
                        var t = path.Length == rootName.Length ? go.transform : go.transform.Find(path.Substring(rootName.Length + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.SceneObjects().FirstOrDefault(g => g.m_Tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.m_Tag == tag && g.activeInHierarchy).ToArray(); }

        // A primitive comes with its mesh, renderer and collider, as in Unity.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer));
            // A Cylinder gets a BoxCollider here, whereas Unity gives its cylinder primitive a
            // CapsuleCollider.
            go.AddComponent(type == PrimitiveType.Sphere ? typeof(SphereCollider) : type == PrimitiveType.Capsule ? typeof(CapsuleCollider) : typeof(BoxCollider));
            return go;
        }
    }

    // Finds and calls the messages that a script defines, by name, as Unity does.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out var found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                            list.Add(m);
                found = list.ToArray();
                s_Cache[(type, name)] = found;
                return found;
            }
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name).Length > 0; }

        // Calls the message; returns whether a method of that name exists. Exceptions are logged, as Unity does.
        internal static bool Invoke(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            var methods = Find(mb.GetType(), name);
            if (methods.Length == 0) return false;
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && arg != null && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                ?? methods.FirstOrDefault(x => x.GetParameters().Length == (withArg && arg != null ? 1 : 0))
                ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0)
                ?? methods[0];
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? new object[0] : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            Engine.Call(mb, () =>
            {
                object r = m.Invoke(mb, args);
                if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
            });
            return true;
        }
    }
}
