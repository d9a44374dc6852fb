// Engine stand-in: textures, sprites, materials, shaders, meshes and renderers (plain state holders).
using System.Collections.Generic;

// src/ names UnityEngine.Rendering only in a using line; a type is needed for the namespace to exist.
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, ARGB1555 = 6, Default = 7 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        static Texture2D s_White;
        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null) { s_White = new Texture2D(4, 4) { name = "UnityWhite" }; for (int i = 0; i < 16; i++) s_White.m_Pixels[i] = Color.white; }
                return s_White;
            }
        }

        Color[] m_Pixels;

        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[width * height]; }

        // Reads outside the texture clamp to the edge; writes outside it are dropped.
        public Color GetPixel(int x, int y) { return m_Pixels.Length == 0 ? Color.clear : m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture() : this(256, 256, 0) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }

        public int antiAliasing { get; set; } = 1;
        /// <summary>
        /// Nothing is allocated here, unlike Unity, which creates the texture's GPU resource; the
        /// call always reports success.
        /// </summary>
        public bool Create() { return true; }
    }

    public class Sprite : Object
    {
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // Every name is found: the shader is a named placeholder, the same one for each call.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for a name it has no shader for; this stub gives null
            // only for a null name and otherwise makes and keeps a placeholder.
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        // Nothing reads global shader values here, so they are not kept.
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
    }

    // Colour, vector and texture values live in dictionaries; colours and vectors share one store, as in
    // Unity. Nothing reads float values here, so they are not kept.
    public class Material : Object
    {
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        internal Renderer m_Owner;

        public Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; SetColor("_Color", Color.white); }
        public Material(Material source) : this((Shader)null)
        {
            if (source == null) return;
            name = source.name; shader = source.shader;
            mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public void SetFloat(string name, float value) { }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetColor(string name, Color value) { m_Vectors[name] = new Vector4(value.r, value.g, value.b, value.a); }
        public Color GetColor(string name) { var v = GetVector(name); return new Color(v.x, v.y, v.z, v.w); }
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture v; return m_Textures.TryGetValue(name, out v) ? v : null; }
    }

    public sealed class MaterialPropertyBlock
    {
        /// <summary>
        /// The colour is dropped, unlike Unity's block, which keeps it; SetPropertyBlock below
        /// ignores the block as well.
        /// </summary>
        public void SetColor(string name, Color value) { }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        // Setting the vertices recalculates the bounds, as in Unity.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
        /// <summary>
        /// Unity checks new triangles against the vertex count and rejects out-of-range indices;
        /// this stub stores any array unchecked.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Smooth normals: each vertex gets the normalized sum of the face normals around it.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            var t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                var f = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
                n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unity's mesh getter gives the filter its own copy of a shared mesh; this stub hands back
        /// sharedMesh itself and only creates an empty mesh when none is set.
        /// </summary>
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        // Reading material gives this renderer its own copy once, as in Unity; with none set it gets a new default one.
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new Material[1]; return m_Materials[0] = Own(m_Materials[0]); }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; if (value != null && value.m_Owner == null) value.m_Owner = this; }
        }
        Material Own(Material m)
        {
            if (m != null && (object)m.m_Owner == this) return m;
            var copy = m != null ? new Material(m) { name = m.name + " (Instance)" } : new Material();
            copy.m_Owner = this;
            return copy;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { }

        // World-space box around the local bounds' corners taken through the transform; a point at the position without a mesh.
        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!TryGetLocalBounds(out local)) return new Bounds(transform.position, Vector3.zero);
                Vector3 c = local.center, e = local.extents;
                var b = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
        internal virtual bool TryGetLocalBounds(out Bounds local)
        {
            var mf = GetComponent<MeshFilter>();
            local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds();
            return mf != null && mf.sharedMesh != null;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = sharedMesh != null ? sharedMesh.bounds : new Bounds();
            return sharedMesh != null;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public int positionCount { get { return m_Positions.Length; } set { System.Array.Resize(ref m_Positions, System.Math.Max(0, value)); } }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        public void SetPositions(Vector3[] positions) { System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length)); }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = new Bounds();
            for (int i = 0; i < m_Positions.Length; i++)
            {
                var p = useWorldSpace ? transform.InverseTransformPoint(m_Positions[i]) : m_Positions[i];
                if (i == 0) local = new Bounds(p, Vector3.zero); else local.Encapsulate(p);
            }
            return m_Positions.Length > 0;
        }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads leave dest untouched, unlike Unity, which draws source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}
