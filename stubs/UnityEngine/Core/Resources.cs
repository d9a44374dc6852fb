// The engine stand-in: Resources.Load reads data files from Resources/ beside the build output (TextAssets,
// and ScriptableObject assets written as JSON); art that is missing is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };

        static readonly Dictionary<string, Object> s_Added = new Dictionary<string, Object>();

        internal static void ClearCache() { s_Cache.Clear(); s_Added.Clear(); }
        // Tests play the part of the asset files: Load(path) returns this asset (until Engine.Reset).
        public static void StandInAdd(string path, Object asset) { s_Added[path] = asset; }
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var key = (path, systemTypeInstance);
            if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
            Object result = LoadUncached(path, systemTypeInstance);
            if (result != null) s_Cache[key] = result;
            return result;
        }
        /// <summary>
        /// This completes at once and frees nothing, unlike Unity, where the operation runs
        /// asynchronously and unloads assets nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }

        static string FindFile(string path)
        {
            string basePath = Path.Combine(Root, path);
            if (!Directory.Exists(Path.GetDirectoryName(basePath))) return null;
            return Directory.GetFiles(Path.GetDirectoryName(basePath), Path.GetFileName(basePath) + ".*").FirstOrDefault();
        }

        static Object LoadFile(string path, Type type)
        {
            string file = FindFile(path);
            if (file == null) return null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileName(path);
            string json = ext == ".json" ? File.ReadAllText(file) : null;
            string script = json != null && json.TrimStart().StartsWith("{") ? Newtonsoft.Json.Linq.JObject.Parse(json)["m_Script"]?.ToString() : null;
            if (json != null && (typeof(ScriptableObject).IsAssignableFrom(type) || script != null && type == typeof(Object)))
            {
                // A ScriptableObject asset: its class is the asked type, or the "m_Script" entry names it.
                Type assetType = type;
                if (script != null) assetType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).FirstOrDefault(t => t != null) ?? type;
                if (!typeof(ScriptableObject).IsAssignableFrom(assetType) || assetType.IsAbstract) return null;
                var so = ScriptableObject.CreateInstance(assetType);
                JsonUtility.FromJsonOverwrite(json, so);
                so.name = name;
                return type.IsInstanceOfType(so) ? so : null;
            }
            if (TextExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            return null;
        }

        static Object LoadUncached(string path, Type type)
        {
            if (s_Added.TryGetValue(path, out var added) && type.IsInstanceOfType(added)) return added;
            var fromFile = LoadFile(path, type);
            if (fromFile != null) return fromFile;
            // Data (text, configuration assets) that is not shipped is missing, as in Unity.
            if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            // Unity's Resources.Load gives null for any path with no asset, but here only data
            // types do so, and every other type gets a placeholder.
            return Placeholder(path, type);
        }

        // Missing art: a blank object of the asked type (prefabs are empty GameObjects, outside every scene).
        static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Object) || type == typeof(GameObject))
                return GameObject.CreateAsset(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = GameObject.CreateAsset(name);
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            if (type.IsAbstract) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            o.name = name;
            return o;
        }
    }
}
