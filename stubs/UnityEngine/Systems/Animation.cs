// Engine stand-in (not Unity): Animator keeps its parameters; legacy Animation
// keeps its clips and which one plays (a clip with a length stops after it unless it loops).
// Nothing is really animated and no animation events are fired.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Default = 0 }
    public enum PlayMode { StopSameLayer = 0 }

    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Empty here: Unity poses go as the clip stands at time, while this leaves the object
        /// unchanged.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public struct AnimatorClipInfo
    {
        public float weight { get; set; }
    }

    public class AnimationEvent
    {
        public AnimatorClipInfo animatorClipInfo { get; set; }
    }

    public class Avatar : Object
    {
    }

    public class Animator : Behaviour
    {
        public Avatar avatar { get; set; }

        Dictionary<int, float> _floats = new Dictionary<int, float>();
        Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        Dictionary<int, bool> _triggers = new Dictionary<int, bool>(); // set triggers

        // Unity's hash of a name: CRC-32 of its characters.
        static uint[] s_Crc;
        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
                s_Crc = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (char ch in name ?? "") crc = s_Crc[(crc ^ (byte)ch) & 0xFF] ^ (crc >> 8);
            return unchecked((int)(crc ^ 0xFFFFFFFFu));
        }

        public void SetBool(string name, bool value) => _bools[StringToHash(name)] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => (_bools.TryGetValue(id, out var v) && v) || _triggers.ContainsKey(id);

        public void SetFloat(string name, float value) => _floats[StringToHash(name)] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(id);
            _floats[id] = dampTime <= 0f ? value : Mathf.Lerp(cur, value, deltaTime / dampTime);
        }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _floats.TryGetValue(id, out var v) ? v : 0f;

        /// <summary>
        /// Unity stores the value for GetInteger and transition conditions, while this drops it.
        /// </summary>
        public void SetInteger(string name, int value) { } // nothing reads integer parameters here

        /// <summary>
        /// A trigger stays set until Rebind, so GetBool on its name keeps returning true; in Unity
        /// a transition that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(string name) => _triggers[StringToHash(name)] = true;

        /// <summary>
        /// Does nothing: no state is entered, where Unity would switch to stateName.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }

        public void Rebind()
        {
            _floats.Clear(); _bools.Clear(); _triggers.Clear();
        }
    }

    public class AnimationState
    {
        internal AnimationClip m_Clip;
        internal bool m_Playing;
        float _time, _stamp;
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => m_Clip != null ? m_Clip.length : 0f;

        internal void Start() { _time = 0f; _stamp = Time.time; m_Playing = true; }
        void Sync()
        {
            float now = Time.time;
            if (m_Playing) _time += (now - _stamp) * speed;
            _stamp = now;
            WrapMode w = wrapMode != WrapMode.Default ? wrapMode : (m_Clip != null ? m_Clip.wrapMode : WrapMode.Default);
            if (m_Playing && length > 0f && _time >= length && (w == WrapMode.Once || w == WrapMode.Default))
            {
                m_Playing = false;
                _time = 0f;
            }
        }
        internal bool Playing { get { Sync(); return m_Playing; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> _states = new List<AnimationState>();
        AnimationClip _clip;
        public WrapMode wrapMode { get; set; }

        public AnimationClip clip
        {
            get => _clip;
            set { _clip = value; if (value != null && Find(value.name) == null) AddClip(value, value.name); }
        }

        AnimationState Find(string name)
        {
            foreach (var s in _states) if (s.name == name) return s;
            return null;
        }

        public AnimationState this[string name]
        {
            get
            {
                var s = Find(name);
                // An unknown name gets a new empty clip of that name, so this never returns null;
                // Unity returns null for a name it has no state for.
                if (s == null) { AddClip(new AnimationClip { name = name }, name); s = Find(name); }
                return s;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            var s = Find(newName);
            if (s != null) { s.m_Clip = clip; return; }
            _states.Add(new AnimationState { name = newName, m_Clip = clip, wrapMode = wrapMode });
            if (_clip == null) _clip = clip;
        }
        public AnimationClip GetClip(string name) => Find(name)?.m_Clip;

        public bool isPlaying { get { foreach (var s in _states) if (s.Playing) return true; return false; } }
        public bool IsPlaying(string name) => Find(name)?.Playing ?? false;

        public bool Play() => _clip != null && Play(_clip.name);
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = Find(animation);
            if (s == null) return false;
            foreach (var o in _states) o.m_Playing = false;
            s.Start();
            return true;
        }
        public void Stop() { foreach (var s in _states) s.m_Playing = false; }
        public IEnumerator GetEnumerator() => new List<AnimationState>(_states).GetEnumerator();
    }
}
