// The engine stand-in: UnityEngine.Object with Unity's null rule, Instantiate (clones the hierarchy and
// its components' serialized fields, remapping references inside the clone), Destroy and the finders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Only HideInHierarchy is defined here; Unity's HideFlags has more values, such as
    /// HideInInspector and DontSave.
    /// </summary>
    [Flags]
    public enum HideFlags { HideInHierarchy = 1 }

    public partial class Object
    {
        static int s_NextId;
        readonly int m_InstanceId = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_InstanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return m_InstanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so assets are destroyed as well, whereas Unity refuses
        /// to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // For a child object the whole root hierarchy moves to the DontDestroyOnLoad scene
            // here, whereas Unity accepts only root objects and logs a warning for others.
            go.transform.root.gameObject.MoveToScene(Engine.DontDestroyScene);
        }

        // ---- Finders ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
            }
            foreach (var so in Engine.LiveScriptableObjects())
                if (type.IsInstanceOfType(so)) result.Add(so);
            return result.ToArray();
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return CloneObject(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return CloneObject(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneObject(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return CloneObject(original, parent, false, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)CloneObject(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneObject(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)CloneObject(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)CloneObject(original, parent, false, position, rotation); }

        static Object CloneObject(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A plain asset (ScriptableObject, Material, ...): a field-by-field copy.
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var map = new Dictionary<object, object> { { original, copy } };
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) Engine.RegisterScriptableObject(so);
                return copy;
            }
            var mapping = new Dictionary<object, object>();
            GameObject clone = CloneHierarchy(srcGo, mapping);
            foreach (var pair in mapping.ToList())
                if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, mapping);
            clone.name = srcGo.name + "(Clone)";
            Transform t = clone.transform;
            if (position.HasValue)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                if (worldStays)
                {
                    t.localPosition = srcGo.transform.position; t.localRotation = srcGo.transform.rotation;
                    t.SetParent(parent, true);
                }
                else t.SetParent(parent, false);
            }
            clone.AttachToScene(parent != null ? parent.gameObject.m_SceneHandle : Engine.ActiveSceneHandle());
            Engine.ActivateNew(clone);
            return original is GameObject ? (Object)clone : (Object)mapping[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = GameObject.CreateDetached(src.name, src.transform is RectTransform);
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Tag = src.m_Tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children.ToList())
            {
                var cgo = CloneHierarchy(child.gameObject, map);
                cgo.transform.m_Parent = t;
                t.m_Children.Add(cgo.transform);
            }
            return go;
        }

        static readonly HashSet<Type> s_CoreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(ScriptableObject) };

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type type = src.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (s_CoreTypes.Contains(type)) continue;
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !IsSerializedField(f)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engineType));
                }
            }
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            if (f.IsPublic) return true;
            return f.GetCustomAttribute<SerializeField>() != null;
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engineType)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v is Delegate ? null : v;
            if (t.IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, engineType), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                bool delegates = typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]);
                if (!delegates) foreach (var e in (IList)v) nl.Add(CopyValue(e, map, engineType));
                return nl;
            }
            // Dictionaries are copied into the clone here, whereas Unity's serializer does not
            // serialize dictionaries, so a Unity clone keeps whatever value its own construction
            // gives that field.
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[e.Key] = CopyValue(e.Value, map, engineType);
                return nd;
            }
            if (t.GetCustomAttribute<SerializableAttribute>() != null || t.Assembly == typeof(Object).Assembly)
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(n, typeof(Delegate).IsAssignableFrom(f.FieldType) ? null : CopyValue(f.GetValue(v), map, engineType));
                return n;
            }
            return v;
        }
    }
}
