// Engine stand-in (not Unity): the per-frame contact check. After every frame's updates, pairs of
// live colliders whose world bounds overlap (at least one with a Rigidbody, layers not ignored) get
// OnTriggerEnter/Stay/Exit(Collider) when either is a trigger, else OnCollisionEnter/Exit(Collision).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsContacts
    {
        static readonly List<Collider> s_All = new List<Collider>();
        static Dictionary<Pair, bool> s_Touching = new Dictionary<Pair, bool>(); // value: is trigger pair
        static bool s_Hooked;

        internal static void Init()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            UnityEngine.StandIn.Engine.AfterUpdate += Step;
            UnityEngine.StandIn.Engine.OnReset += () => { s_Touching.Clear(); s_All.RemoveAll(c => c.m_Destroyed); Physics.ResetState(); };
        }

        internal static void Register(Collider c) { Init(); s_All.Add(c); }

        // Colliders not destroyed (destroyed ones are dropped here).
        internal static List<Collider> All()
        {
            s_All.RemoveAll(c => c.m_Destroyed);
            return new List<Collider>(s_All);
        }

        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider A, B;
            public Pair(Collider a, Collider b)
            {
                if (RuntimeHelpers.GetHashCode(a) <= RuntimeHelpers.GetHashCode(b)) { A = a; B = b; } else { A = b; B = a; }
            }
            public bool Equals(Pair o) => ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(A) * 31 + RuntimeHelpers.GetHashCode(B);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        /// <summary>
        /// This runs once per frame after the updates, not on Unity's fixed physics step. Pairs
        /// only need overlapping boxes, so two kinematic bodies still collide here, though Unity
        /// sends them no collision messages.
        /// </summary>
        static void Step()
        {
            var live = new List<Collider>();
            foreach (var c in All()) if (c.IsLive) live.Add(c);
            int n = live.Count;
            var bounds = new Bounds[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++) { bounds[i] = live[i].bounds; bodies[i] = live[i].attachedRigidbody; }

            var now = new Dictionary<Pair, bool>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (Physics.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    if (!Overlap(bounds[i], bounds[j])) continue;
                    now[new Pair(a, b)] = a.isTrigger || b.isTrigger;
                }

            var previous = s_Touching;
            s_Touching = now;
            // A collision gets no OnCollisionStay while it lasts, unlike Unity, which sends it on
            // each physics step.
            foreach (var kv in now)
            {
                bool had = previous.TryGetValue(kv.Key, out bool wasTrigger) && wasTrigger == kv.Value;
                if (kv.Value) SendTrigger(kv.Key, had ? "OnTriggerStay" : "OnTriggerEnter");
                else if (!had) SendCollision(kv.Key, "OnCollisionEnter");
            }
            foreach (var kv in previous)
            {
                if (now.TryGetValue(kv.Key, out bool t) && t == kv.Value) continue;
                if (!kv.Key.A.IsLive || !kv.Key.B.IsLive) continue;
                if (kv.Value) SendTrigger(kv.Key, "OnTriggerExit");
                else SendCollision(kv.Key, "OnCollisionExit");
            }
        }

        static void Send(Collider self, string message, object arg)
        {
            if (!self.IsLive) return;
            GameObject go = self.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static void SendTrigger(Pair p, string message)
        {
            if (!p.A.IsLive || !p.B.IsLive) return;
            Send(p.A, message, p.B);
            if (p.A.IsLive) Send(p.B, message, p.A);
        }

        static void SendCollision(Pair p, string message)
        {
            if (!p.A.IsLive || !p.B.IsLive) return;
            Send(p.A, message, new Collision { m_Collider = p.B });
            if (p.A.IsLive) Send(p.B, message, new Collision { m_Collider = p.A });
        }
    }
}
