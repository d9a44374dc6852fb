// Engine stand-in (not Unity): audio is silent. AudioSource keeps its settings and whether it plays
// (from Play until Stop, or until its clip's length has passed when the clip has one and it does
// not loop).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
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

        bool _playing;
        float _start; // unscaled time the clip (re)started from its beginning

        float Now => Time.unscaledTime;

        public bool isPlaying
        {
            get
            {
                if (!_playing) return false;
                if (!loop && clip != null && clip.length > 0f && (Now - _start) * Mathf.Abs(pitch) >= clip.length) { _playing = false; return false; }
                return true;
            }
        }

        public void Play() { _playing = true; _start = Now; }
        public void Stop() { _playing = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
