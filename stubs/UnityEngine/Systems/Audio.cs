// Engine stand-in (not Unity): audio is silent. AudioSource keeps its settings and whether it plays
// (from Play until Stop, or until its clip's length has passed when the clip has one and it does
// not loop); AudioMixer keeps its exposed parameters.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        float _volume = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        bool _playing, _paused;
        float _start, _pausedAt; // unscaled time the clip (re)started from its beginning

        float Now => Time.unscaledTime;

        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused) return false;
                if (!loop && clip != null && clip.length > 0f && (Now - _start) * Mathf.Abs(pitch) >= clip.length) { _playing = false; return false; }
                return true;
            }
        }

        public float time
        {
            get
            {
                if (!_playing) return 0f;
                float t = ((_paused ? _pausedAt : Now) - _start) * Mathf.Abs(pitch);
                if (clip != null && clip.length > 0f) t = loop ? t % clip.length : Mathf.Min(t, clip.length);
                return t;
            }
            set { _start = (_paused ? _pausedAt : Now) - value / Mathf.Max(Mathf.Abs(pitch), 1e-6f); }
        }

        public void Play() { _playing = true; _paused = false; _start = Now; }
        public void PlayDelayed(float delay) { Play(); _start += delay; }
        public void Stop() { _playing = false; _paused = false; }
        public void Pause() { if (_playing && !_paused) { _paused = true; _pausedAt = Now; } }
        public void UnPause() { if (_paused) { _paused = false; _start += Now - _pausedAt; } }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _params = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> _snapshots = new List<AudioMixerSnapshot>();

        public bool SetFloat(string name, float value) { _params[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _params.TryGetValue(name, out value);

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (_groups.Count == 0) _groups.Add(new AudioMixerGroup { name = "Master", audioMixer = this });
            return _groups.FindAll(g => string.IsNullOrEmpty(subPath) || (g.name ?? "").IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            var s = _snapshots.Find(x => x.name == name);
            if (s == null) { s = new AudioMixerSnapshot { name = name, audioMixer = this }; _snapshots.Add(s); }
            return s;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        public void TransitionTo(float timeToReach) { }
    }
}
