// Engine stand-in (not Unity): a ParticleSystem is plain state. Play/Stop and the clock
// (Time.time) decide isPlaying/time; module settings are kept per system; Emit adds
// particles that age and move lazily when read; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

    public class ParticleSystem : Component
    {
        // Settings of one module, by property name.
        internal sealed class Bag
        {
            readonly Dictionary<string, object> _v = new Dictionary<string, object>();
            public T Get<T>(T def, [CallerMemberName] string n = null) => _v.TryGetValue(n, out var o) ? (T)o : def;
            public void Set<T>(T value, [CallerMemberName] string n = null) => _v[n] = value;
        }
        readonly Dictionary<string, Bag> _bags = new Dictionary<string, Bag>();
        internal Bag B(string module) { if (!_bags.TryGetValue(module, out var b)) _bags[module] = b = new Bag(); return b; }

        // ---- playback ----
        bool _touched, _playing;
        float _start, _lastSync;
        readonly List<Particle> _particles = new List<Particle>();

        float Now => main.useUnscaledTime ? Time.unscaledTime : Time.time;
        float Elapsed => (Now - _start) * main.simulationSpeed - main.startDelay.constant;

        void Touch()
        {
            if (_touched) return;
            _touched = true;
            _lastSync = Now;
            if (main.playOnAwake && gameObject.activeInHierarchy) { _playing = true; _start = Now; }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        /// <summary>
        /// A non-looping system stops counting as playing a fixed time after its start: duration
        /// plus the longest start lifetime, whatever particles remain. Unity instead goes by
        /// whether particles are still alive.
        /// </summary>
        public bool isPlaying { get { Touch(); return _playing && (main.loop || Elapsed < main.duration + main.startLifetime.constantMax); } }
        public float time
        {
            get
            {
                Touch();
                if (!_playing) return 0f;
                float t = Mathf.Max(Elapsed, 0f), d = main.duration;
                return d <= 0f ? 0f : main.loop ? t % d : Mathf.Min(t, d);
            }
            set { Touch(); _start = Now - (value + main.startDelay.constant) / Mathf.Max(main.simulationSpeed, 1e-6f); }
        }
        public int particleCount { get { Sync(); return _particles.Count; } }
        /// <summary>
        /// The seed is only stored. Emit draws from Random.Range, so a fixed seed with
        /// useAutoRandomSeed off does not repeat the same particles here, as it does in Unity.
        /// </summary>
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;

        /// <summary>
        /// Playing only moves the clock, and no particles appear except through Emit. In Unity a
        /// playing system emits at its emission rate, so emission.enabled changes nothing here.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Touch();
                if (!ps.isPlaying) { ps._playing = true; ps._start = ps.Now; }
            }
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Touch();
                ps._playing = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps._particles.Clear();
            }
        }
        public bool IsAlive(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) if (ps.isPlaying || ps.particleCount > 0) return true;
            return false;
        }

        // ---- particles ----
        void Sync()
        {
            Touch();
            float now = Now;
            Age((now - _lastSync) * main.simulationSpeed);
            _lastSync = now;
        }
        void Age(float dt)
        {
            if (dt <= 0f) return;
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                Particle p = _particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { _particles.RemoveAt(i); continue; }
                p.position += p.velocity * dt;
                _particles[i] = p;
            }
        }

        /// <summary>
        /// Each particle moves straight along transform.forward and gets no start color. Unity
        /// shapes the direction with the shape module and applies startColor.
        /// </summary>
        public void Emit(int count)
        {
            Sync();
            var m = main;
            for (int i = 0; i < count && _particles.Count < m.maxParticles; i++)
            {
                float life = Random.Range(m.startLifetime.constantMin, m.startLifetime.constantMax);
                _particles.Add(new Particle
                {
                    position = m.simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero,
                    velocity = transform.forward * Random.Range(m.startSpeed.constantMin, m.startSpeed.constantMax),
                    remainingLifetime = life,
                });
            }
        }
        public int GetParticles(Particle[] particles) => GetParticles(particles, particles.Length);
        public int GetParticles(Particle[] particles, int size, int offset = 0)
        {
            Sync();
            int n = Mathf.Min(Mathf.Min(size, particles.Length), _particles.Count - offset);
            for (int i = 0; i < n; i++) particles[i] = _particles[offset + i];
            return Mathf.Max(n, 0);
        }
        public void SetParticles(Particle[] particles, int size, int offset = 0)
        {
            Sync();
            if (offset > _particles.Count) offset = _particles.Count;
            _particles.RemoveRange(offset, _particles.Count - offset);
            for (int i = 0; i < size && i < particles.Length; i++)
                if (particles[i].remainingLifetime > 0f) _particles.Add(particles[i]);
        }

        // ---- modules ----
        public MainModule main => new MainModule { b = B("main") };
        public EmissionModule emission => new EmissionModule { b = B("emission") };
        public SubEmittersModule subEmitters => new SubEmittersModule { b = B("subEmitters") };

        public struct MainModule
        {
            internal Bag b;
            public float duration { get => b.Get(5f); set => b.Set(value); }
            public bool loop { get => b.Get(true); set => b.Set(value); }
            public MinMaxCurve startDelay { get => b.Get(new MinMaxCurve(0f)); set => b.Set(value); }
            public MinMaxCurve startLifetime { get => b.Get(new MinMaxCurve(5f)); set => b.Set(value); }
            public MinMaxCurve startSpeed { get => b.Get(new MinMaxCurve(5f)); set => b.Set(value); }
            public MinMaxGradient startColor { get => b.Get(new MinMaxGradient(Color.white)); set => b.Set(value); }
            public float simulationSpeed { get => b.Get(1f); set => b.Set(value); }
            public bool useUnscaledTime { get => b.Get(false); set => b.Set(value); }
            public bool playOnAwake { get => b.Get(true); set => b.Set(value); }
            public int maxParticles { get => b.Get(1000); set => b.Set(value); }
            public ParticleSystemSimulationSpace simulationSpace { get => b.Get(ParticleSystemSimulationSpace.Local); set => b.Set(value); }
        }

        public struct EmissionModule
        {
            internal Bag b;
            public bool enabled { get => b.Get(true); set => b.Set(value); }
        }

        public struct SubEmittersModule
        {
            internal Bag b;
            public bool enabled { get => b.Get(false); set => b.Set(value); }
        }

        public struct MinMaxCurve
        {
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set { constantMax = value; constantMin = value; } }
            public MinMaxCurve(float constant) : this() { constantMin = constantMax = constant; }
        }

        public struct MinMaxGradient
        {
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get => colorMax; set { colorMax = value; colorMin = value; } }
            public MinMaxGradient(Color color) : this() { colorMin = colorMax = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
        }
    }
}
