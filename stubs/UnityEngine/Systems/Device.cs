// Engine stand-in (not Unity): device information from this machine, Android JNI calls that do
// nothing, the profiler's memory figures from the .NET GC, plain terrain holders and WWW.EscapeURL.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_Id;
        // Stable per machine: a hash of the machine and user names.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_Id = Convert.ToHexString(h).ToLowerInvariant();
                }
                return s_Id;
            }
        }
        /// <summary>
        /// A fixed string, where Unity reports the actual device model.
        /// </summary>
        public static string deviceModel => "StandIn Device";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Always 2000, where Unity reports the processor's frequency in MHz.
        /// </summary>
        public static int processorFrequency => 2000;
        /// <summary>
        /// Every format is reported as supported; Unity asks the graphics device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void CallStatic(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) => Default<T>();
        public IntPtr GetRawObject() => IntPtr.Zero;
        public void Dispose() { }

        // A Java object asked for is a do-nothing object (not null), so chained calls go on.
        static T Default<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass("java.lang.Object");
            if (typeof(T) == typeof(string)) return (T)(object)"";
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class WWW : IDisposable
    {
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
        public void Dispose() { }
    }

    public enum DetailRenderMode { GrassBillboard = 0 }

    public class SplatPrototype
    {
        public Texture2D texture { get; set; }
    }

    public class DetailPrototype
    {
        public Texture2D prototypeTexture { get; set; }
        public DetailRenderMode renderMode { get; set; }
    }

    public class TerrainData : Object
    {
        float[,] _heights = new float[33, 33];
        public Vector3 size { get; set; } = new Vector3(1000, 600, 1000);
        public int heightmapResolution
        {
            get => _heights.GetLength(0);
            // Any value of 1 or more is taken as is and drops all stored heights; Unity clamps it
            // to a power of two plus one within its limits.
            set { int r = Mathf.Max(value, 1); _heights = new float[r, r]; }
        }
        public int heightmapWidth => _heights.GetLength(1);
        public int heightmapHeight => _heights.GetLength(0);
        public int alphamapResolution { get; set; } = 512;
        public int alphamapWidth => alphamapResolution;
        public int alphamapHeight => alphamapResolution;
        public int alphamapLayers => splatPrototypes.Length;
        public SplatPrototype[] splatPrototypes { get; set; } = new SplatPrototype[0];
        public DetailPrototype[] detailPrototypes { get; set; } = new DetailPrototype[0];

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            // Samples past the grid's edge are skipped without error, where Unity throws for
            // out-of-bounds heights.
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    if (yBase + y < heightmapHeight && xBase + x < heightmapWidth) _heights[yBase + y, xBase + x] = heights[y, x];
        }
        public float GetHeight(int x, int y)
        {
            x = Mathf.Clamp(x, 0, heightmapWidth - 1); y = Mathf.Clamp(y, 0, heightmapHeight - 1);
            return _heights[y, x] * size.y;
        }
        /// <summary>
        /// Empty: the splat weights are not stored; Unity writes them into the alphamap textures.
        /// </summary>
        public void SetAlphamaps(int x, int y, float[,,] map) { }
        public void RefreshPrototypes() { }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        /// <summary>
        /// Unity's version also gives the object a TerrainCollider bound to the data; this adds
        /// only the Terrain.
        /// </summary>
        public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
        {
            var go = new GameObject("Terrain");
            var t = go.AddComponent<Terrain>();
            t.terrainData = assignTerrain;
            return go;
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static uint GetTotalAllocatedMemory() => (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
    }
}
