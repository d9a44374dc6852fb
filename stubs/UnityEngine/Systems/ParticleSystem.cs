// Engine stand-in (not Unity): a ParticleSystem is plain state. Play/Stop/Pause and the clock
// (Time.time) decide isPlaying/isEmitting/time; module settings are kept per system; Emit adds
// particles that age and move lazily when read; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemSubEmitterType { Birth = 0, Collision = 1, Death = 2 }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
    }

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
        bool _touched, _playing, _paused;
        float _start, _pausedAt, _lastSync;
        readonly List<Particle> _particles = new List<Particle>();

        float Now => main.useUnscaledTime ? Time.unscaledTime : Time.time;
        float Elapsed => ((_paused ? _pausedAt : Now) - _start) * main.simulationSpeed - main.startDelay.constant;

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

        public float duration => main.duration;
        public bool isPlaying { get { Touch(); return _playing && !_paused && (main.loop || Elapsed < main.duration + main.startLifetime.constantMax); } }
        public bool isEmitting { get { Touch(); return _playing && !_paused && (main.loop || Elapsed < main.duration); } }
        public bool isStopped { get { Touch(); return !isPlaying && !_paused && particleCount == 0; } }
        public bool isPaused { get { Touch(); return _paused; } }
        public float time
        {
            get
            {
                Touch();
                if (!_playing) return 0f;
                float t = Mathf.Max(Elapsed, 0f), d = main.duration;
                return d <= 0f ? 0f : main.loop ? t % d : Mathf.Min(t, d);
            }
            set { Touch(); _start = (_paused ? _pausedAt : Now) - (value + main.startDelay.constant) / Mathf.Max(main.simulationSpeed, 1e-6f); }
        }
        public int particleCount { get { Sync(); return _particles.Count; } }
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Touch();
                if (ps._paused) { ps._paused = false; ps._start += ps.Now - ps._pausedAt; }
                else if (!ps.isPlaying) { ps._playing = true; ps._start = ps.Now; }
            }
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Touch();
                ps._playing = false; ps._paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps._particles.Clear();
            }
        }
        public void Pause(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) { ps.Touch(); if (!ps._paused) { ps.Sync(); ps._paused = true; ps._pausedAt = ps.Now; } }
        }
        public void Clear(bool withChildren = true) { foreach (var ps in Systems(withChildren)) { ps.Touch(); ps._particles.Clear(); } }
        public bool IsAlive(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) if (ps.isPlaying || ps.particleCount > 0) return true;
            return false;
        }
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Touch();
                if (restart) { ps._particles.Clear(); ps._playing = true; }
                ps._paused = true; ps._pausedAt = ps.Now;
                ps._start = ps._pausedAt - (t + (restart ? 0f : ps.Elapsed)) / Mathf.Max(ps.main.simulationSpeed, 1e-6f);
                ps.Age(t);
            }
        }

        // ---- particles ----
        void Sync()
        {
            Touch();
            float now = Now;
            if (!_paused) Age((now - _lastSync) * main.simulationSpeed);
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
                    startLifetime = life,
                    remainingLifetime = life,
                    startSize = Random.Range(m.startSize.constantMin, m.startSize.constantMax),
                    startColor = m.startColor.color,
                    randomSeed = (uint)Random.Range(0, int.MaxValue),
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
        public void SetParticles(Particle[] particles) => SetParticles(particles, particles.Length);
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
        public ShapeModule shape => new ShapeModule { b = B("shape") };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { b = B("colorOverLifetime") };
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule { b = B("sizeOverLifetime") };
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { b = B("velocityOverLifetime") };
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule { b = B("textureSheetAnimation") };
        public SubEmittersModule subEmitters => new SubEmittersModule { b = B("subEmitters") };

        public struct MainModule
        {
            internal Bag b;
            public float duration { get => b.Get(5f); set => b.Set(value); }
            public bool loop { get => b.Get(true); set => b.Set(value); }
            public MinMaxCurve startDelay { get => b.Get(new MinMaxCurve(0f)); set => b.Set(value); }
            public MinMaxCurve startLifetime { get => b.Get(new MinMaxCurve(5f)); set => b.Set(value); }
            public MinMaxCurve startSpeed { get => b.Get(new MinMaxCurve(5f)); set => b.Set(value); }
            public MinMaxCurve startSize { get => b.Get(new MinMaxCurve(1f)); set => b.Set(value); }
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
            public MinMaxCurve rateOverTime { get => b.Get(new MinMaxCurve(10f)); set => b.Set(value); }
            Burst[] bursts { get => b.Get(new Burst[0]); set => b.Set(value); }
            public int burstCount { get => bursts.Length; set { var a = bursts; Array.Resize(ref a, value); bursts = a; } }
            public void SetBursts(Burst[] bursts) => this.bursts = (Burst[])bursts.Clone();
            public void SetBursts(Burst[] bursts, int size) { var a = new Burst[Mathf.Min(size, bursts.Length)]; Array.Copy(bursts, a, a.Length); this.bursts = a; }
            public int GetBursts(Burst[] bursts) { var a = this.bursts; int n = Mathf.Min(a.Length, bursts.Length); Array.Copy(a, bursts, n); return n; }
        }

        public struct ShapeModule
        {
            internal Bag b;
            public bool enabled { get => b.Get(true); set => b.Set(value); }
            public float radius { get => b.Get(1f); set => b.Set(value); }
            public float angle { get => b.Get(25f); set => b.Set(value); }
        }

        public struct ColorOverLifetimeModule
        {
            internal Bag b;
            public bool enabled { get => b.Get(false); set => b.Set(value); }
            public MinMaxGradient color { get => b.Get(new MinMaxGradient(Color.white)); set => b.Set(value); }
        }

        public struct SizeOverLifetimeModule
        {
            internal Bag b;
            public bool enabled { get => b.Get(false); set => b.Set(value); }
            public MinMaxCurve size { get => b.Get(new MinMaxCurve(1f)); set => b.Set(value); }
        }

        public struct VelocityOverLifetimeModule
        {
            internal Bag b;
            public bool enabled { get => b.Get(false); set => b.Set(value); }
            public MinMaxCurve x { get => b.Get(new MinMaxCurve(0f)); set => b.Set(value); }
            public MinMaxCurve y { get => b.Get(new MinMaxCurve(0f)); set => b.Set(value); }
            public MinMaxCurve z { get => b.Get(new MinMaxCurve(0f)); set => b.Set(value); }
        }

        public struct TextureSheetAnimationModule
        {
            internal Bag b;
            public bool enabled { get => b.Get(false); set => b.Set(value); }
            public int numTilesX { get => b.Get(1); set => b.Set(value); }
            public int numTilesY { get => b.Get(1); set => b.Set(value); }
            public MinMaxCurve frameOverTime { get => b.Get(new MinMaxCurve(0f)); set => b.Set(value); }
        }

        public struct SubEmittersModule
        {
            internal Bag b;
            public bool enabled { get => b.Get(false); set => b.Set(value); }
            List<ParticleSystem> systems => b.Get<List<ParticleSystem>>(null) ?? Init();
            List<ParticleSystem> Init() { var l = new List<ParticleSystem>(); b.Set(l, "systems"); return l; }
            public int subEmittersCount => systems.Count;
            public ParticleSystem GetSubEmitterSystem(int index) => systems[index];
            public void AddSubEmitter(ParticleSystem subEmitter, ParticleSystemSubEmitterType type, int properties) => systems.Add(subEmitter);
        }

        public struct Burst
        {
            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public short minCount { get => (short)count.constantMin; set => count = new MinMaxCurve(value, count.constantMax); }
            public short maxCount { get => (short)count.constantMax; set => count = new MinMaxCurve(count.constantMin, value); }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
            public Burst(float _time, short _count) : this(_time, new MinMaxCurve(_count)) { }
            public Burst(float _time, short _minCount, short _maxCount) : this(_time, new MinMaxCurve(_minCount, _maxCount)) { }
            public Burst(float _time, MinMaxCurve _count) { time = _time; count = _count; cycleCount = 1; repeatInterval = 0.01f; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set { constantMax = value; constantMin = value; } }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; constantMin = constantMax = multiplier; }
            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.Curve: return curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : curveMultiplier;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    default: return constantMax;
                }
            }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get => colorMax; set { colorMax = value; colorMin = value; } }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; colorMin = colorMax = Color.white; }
            public Color Evaluate(float time) => Evaluate(time, 1f);
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.Gradient: return gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    default: return colorMax;
                }
            }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float angularVelocity { get; set; }
            public float rotation { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public uint randomSeed { get; set; }
            public Color32 GetCurrentColor(ParticleSystem system) => startColor;
        }
    }
}
