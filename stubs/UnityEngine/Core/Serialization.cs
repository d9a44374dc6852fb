// The engine stand-in: Unity's serializer never leaves a serialized field of a script null: strings become
// "", lists and arrays empty, serializable classes (UnityEvent among them) new instances. Also
// StackTraceUtility and ColorUtility.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedDefaults
    {
        internal static void Fill(object target, int depth = 0)
        {
            // Filling stops past depth 7, while Unity's serializer allows nesting up to ten
            // levels.
            if (target == null || depth > 7) return;
            for (Type t = target.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) continue;
                    if (f.GetValue(target) != null) continue;
                    object v = DefaultFor(f.FieldType, depth);
                    if (v != null) f.SetValue(target, v);
                }
        }

        static object DefaultFor(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsValueType) return null;
            bool serializable = type.GetCustomAttribute<SerializableAttribute>() != null
                || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>);
            if (!serializable || type.IsGenericTypeDefinition || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            if (typeof(IDictionary).IsAssignableFrom(type)) return null;
            object v = Activator.CreateInstance(type, true);
            if (!(v is IList)) Fill(v, depth + 1);
            return v;
        }
    }

    public static class StackTraceUtility
    {
        /// <summary>
        /// Environment.StackTrace includes this call and uses the .NET layout, unlike Unity's own
        /// "Type:Method (at file:line)" format.
        /// </summary>
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color) { Color32 c = color; return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a); }
    }
}
