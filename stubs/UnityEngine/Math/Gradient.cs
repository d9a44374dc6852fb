// Engine stand-in: UnityEngine.Gradient, GradientColorKey, GradientAlphaKey, GradientMode.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public partial class Gradient : IEquatable<Gradient>
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        [SerializeField] GradientMode m_Mode = GradientMode.Blend;
        public GradientMode mode { get => m_Mode; set => m_Mode = value; }

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set { m_ColorKeys = (GradientColorKey[])(value ?? new GradientColorKey[0]).Clone(); Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time)); }
        }
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set { m_AlphaKeys = (GradientAlphaKey[])(value ?? new GradientAlphaKey[0]).Clone(); Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time)); }
        }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        float EvalAlpha(float time)
        {
            var k = m_AlphaKeys;
            if (k.Length == 0) return 1f;
            if (time <= k[0].time) return k[0].alpha;
            for (int i = 0; i < k.Length - 1; i++)
                if (time <= k[i + 1].time)
                {
                    if (mode == GradientMode.Fixed) return k[i + 1].alpha;
                    float span = k[i + 1].time - k[i].time;
                    return span <= 0f ? k[i + 1].alpha : Mathf.Lerp(k[i].alpha, k[i + 1].alpha, (time - k[i].time) / span);
                }
            return k[k.Length - 1].alpha;
        }
        Color EvalColor(float time)
        {
            var k = m_ColorKeys;
            if (k.Length == 0) return Color.white;
            if (time <= k[0].time) return k[0].color;
            for (int i = 0; i < k.Length - 1; i++)
                if (time <= k[i + 1].time)
                {
                    if (mode == GradientMode.Fixed) return k[i + 1].color;
                    float span = k[i + 1].time - k[i].time;
                    return span <= 0f ? k[i + 1].color : Color.Lerp(k[i].color, k[i + 1].color, (time - k[i].time) / span);
                }
            return k[k.Length - 1].color;
        }
        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = EvalColor(time);
            c.a = EvalAlpha(time);
            return c;
        }

        public override bool Equals(object o) => o is Gradient g && Equals(g);
        public bool Equals(Gradient other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (mode != other.mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++) if (!m_ColorKeys[i].Equals(other.m_ColorKeys[i])) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++) if (!m_AlphaKeys[i].Equals(other.m_AlphaKeys[i])) return false;
            return true;
        }
        public override int GetHashCode() => m_ColorKeys.Length ^ (m_AlphaKeys.Length << 4);
    }
}
