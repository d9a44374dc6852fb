// Engine stand-in (not Unity): Animator keeps its parameters and current state; legacy Animation
// keeps its clips and which one plays (a clip with a length stops after it unless it loops).
// Nothing is really animated and no animation events are fired.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        List<AnimationEvent> _events = new List<AnimationEvent>();
        public AnimationEvent[] events { get => _events.ToArray(); set => _events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
        public float weight { get; set; }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }
        public AnimatorClipInfo animatorClipInfo { get; set; }
    }

    public class Avatar : Object
    {
        public bool isValid { get; set; } = true;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name;
        internal float m_Time, m_Length, m_Speed;
        public int fullPathHash => m_FullPath;
        public int shortNameHash => m_Name;
        public float normalizedTime => m_Time;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_FullPath; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public int layerCount => 1;

        Dictionary<int, float> _floats = new Dictionary<int, float>();
        Dictionary<int, int> _ints = new Dictionary<int, int>();
        Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        Dictionary<int, bool> _triggers = new Dictionary<int, bool>(); // set triggers
        string _state = "";
        float _stateStart, _stateOffset;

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
        public void SetBool(int id, bool value) => _bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => (_bools.TryGetValue(id, out var v) && v) || _triggers.ContainsKey(id);

        public void SetFloat(string name, float value) => _floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _floats[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(id);
            _floats[id] = dampTime <= 0f ? value : Mathf.Lerp(cur, value, deltaTime / dampTime);
        }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _floats.TryGetValue(id, out var v) ? v : 0f;

        public void SetInteger(string name, int value) => _ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => _ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _ints.TryGetValue(id, out var v) ? v : 0;

        public void SetTrigger(string name) => _triggers[StringToHash(name)] = true;
        public void SetTrigger(int id) => _triggers[id] = true;
        public void ResetTrigger(string name) => _triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => _triggers.Remove(id);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateName, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateNameHash.ToString(), normalizedTime, stateNameHash);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Enter(stateName, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Enter(stateHashName.ToString(), normalizedTimeOffset, stateHashName);

        int _stateHash;
        void Enter(string name, float normalizedTime, int? hash = null)
        {
            _state = name ?? "";
            _stateHash = hash ?? StringToHash(_state);
            _stateStart = Time.time;
            _stateOffset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string shortName = _state;
            return new AnimatorStateInfo
            {
                m_Name = _stateHash,
                m_FullPath = StringToHash("Base Layer." + shortName),
                m_Time = _stateOffset + (Time.time - _stateStart) * speed,
                m_Length = 1f,
                m_Speed = speed,
            };
        }

        public void Update(float deltaTime) { _stateOffset += deltaTime * speed; }
        public void Rebind()
        {
            _floats.Clear(); _ints.Clear(); _bools.Clear(); _triggers.Clear();
            _state = ""; _stateHash = 0; _stateStart = Time.time; _stateOffset = 0f;
        }
    }

    public class AnimationState
    {
        internal AnimationClip m_Clip;
        internal bool m_Playing;
        float _time, _stamp;
        public string name { get; set; }
        public AnimationClip clip => m_Clip;
        public float speed { get; set; } = 1f;
        public bool enabled { get => m_Playing; set { if (value && !m_Playing) Start(); else if (!value) m_Playing = false; } }
        public WrapMode wrapMode { get; set; }
        public float length => m_Clip != null ? m_Clip.length : 0f;
        public float time { get { Sync(); return _time; } set { Sync(); _time = value; } }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }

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
        public bool playAutomatically { get; set; } = true;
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
        public int GetClipCount() => _states.Count;

        public bool isPlaying { get { foreach (var s in _states) if (s.Playing) return true; return false; } }
        public bool IsPlaying(string name) => Find(name)?.Playing ?? false;

        public bool Play() => _clip != null && Play(_clip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = Find(animation);
            if (s == null) return false;
            foreach (var o in _states) o.m_Playing = false;
            s.Start();
            return true;
        }
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        public void Stop() { foreach (var s in _states) { s.m_Playing = false; s.time = 0f; } }
        public void Stop(string name) { var s = Find(name); if (s != null) { s.m_Playing = false; s.time = 0f; } }
        public void Sample() { }
        public IEnumerator GetEnumerator() => new List<AnimationState>(_states).GetEnumerator();
    }
}
