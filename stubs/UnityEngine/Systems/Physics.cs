// Engine stand-in (not Unity): colliders, rigidbodies and physics queries. Queries test rays and
// spheres against the world-space bounds (AABB) of the enabled colliders in active game objects.
// Rigidbodies keep their state (no simulation); trigger/collision messages come from PhysicsContacts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
    }

    /// <summary>
    /// The body only keeps its state: velocity never moves it and gravity is never applied, unlike
    /// Unity, whose physics step integrates both.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// This moves the transform at once, whereas Unity applies MovePosition during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }

        /// <summary>
        /// The velocity changes at once, whereas Unity applies the force during the next physics
        /// step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Vector3 dv = Change(force, mode);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) dv.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) dv.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) dv.z = 0;
            velocity += dv;
        }
    }

    public class Collider : Component
    {
        static Collider() { PhysicsContacts.Init(); }
        public Collider() { PhysicsContacts.Register(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds => WorldBounds();

        /// <summary>
        /// Queries and contacts use only this axis-aligned box, not the exact shape Unity tests, so
        /// a rotated box or a sphere can be hit in its empty corners.
        /// </summary>
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        // World bounds of a local box (center, size) under this collider's transform.
        internal Bounds LocalBoxToWorld(Vector3 c, Vector3 size)
        {
            Transform t = transform;
            Vector3 h = size * 0.5f;
            Vector3 min = Vector3.positiveInfinity, max = Vector3.negativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = t.TransformPoint(new Vector3(
                    c.x + ((i & 1) != 0 ? h.x : -h.x),
                    c.y + ((i & 2) != 0 ? h.y : -h.y),
                    c.z + ((i & 4) != 0 ? h.z : -h.z)));
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }

        internal float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal bool IsLive => !m_Destroyed && enabled && m_GameObject != null && !m_GameObject.m_Destroyed && !m_GameObject.m_IsAsset && m_GameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() => LocalBoxToWorld(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds WorldBounds()
        {
            float r = radius * MaxScale();
            return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, 2 * r, 2 * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds WorldBounds()
        {
            float r = radius * MaxScale();
            float half = Mathf.Max(height * 0.5f - radius, 0f);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            Vector3 a = transform.TransformPoint(center + axis * half);
            Vector3 b = transform.TransformPoint(center - axis * half);
            Vector3 e = new Vector3(r, r, r);
            Bounds res = new Bounds();
            res.SetMinMax(Vector3.Min(a, b) - e, Vector3.Max(a, b) + e);
            return res;
        }
    }

    /// <summary>
    /// There is no WorldBounds override, so the mesh is ignored and the collider acts as a
    /// zero-size box at the transform position. Unity tests the mesh itself.
    /// </summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public class Collision
    {
        internal Collider m_Collider;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        static readonly bool[,] s_Ignore = new bool[32, 32];
        static Physics() { PhysicsContacts.Init(); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentException("Layer numbers must be between 0 and 31");
            s_Ignore[layer1, layer2] = ignore;
            s_Ignore[layer2, layer1] = ignore;
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
            => layer1 >= 0 && layer1 < 32 && layer2 >= 0 && layer2 < 32 && s_Ignore[layer1, layer2];

        internal static void ResetState()
        {
            Array.Clear(s_Ignore, 0, s_Ignore.Length);
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
        }

        // ---- helpers ----
        internal static Vector3 Clamp(Vector3 p, Bounds b)
        {
            Vector3 min = b.min, max = b.max;
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        static bool Candidate(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (!c.IsLive) return false;
            if (((1 << c.gameObject.layer) & layerMask) == 0) return false;
            if (c.isTrigger)
            {
                bool hitTriggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
                if (!hitTriggers) return false;
            }
            return true;
        }

        // Ray (normalized dir) against the box grown by `grow`; the ray must start outside it.
        static bool CastBox(Vector3 o, Vector3 d, Bounds b, float grow, float maxDistance, out float dist)
        {
            // A sphere cast grows the box by the radius on every side, which gives square corners
            // where Unity's swept sphere is rounded and would miss.
            Vector3 min = b.min - new Vector3(grow, grow, grow), max = b.max + new Vector3(grow, grow, grow);
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = -1;
            dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                if (near > tEnter) { tEnter = near; axis = i; }
                if (far < tExit) tExit = far;
            }
            if (axis < 0 || tEnter > tExit || tEnter < 0f || tEnter > maxDistance) return false;
            dist = tEnter;
            return true;
        }

        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, bool all)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector3 d = direction.normalized;
            foreach (Collider c in PhysicsContacts.All())
            {
                if (!Candidate(c, layerMask, q)) continue;
                Bounds b = c.bounds;
                if (!CastBox(origin, d, b, radius, maxDistance, out float dist)) continue;
                Vector3 center = origin + d * dist;
                var hit = new RaycastHit { m_Collider = c, distance = dist, point = radius > 0f ? Clamp(center, b) : center };
                hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            if (!all && hits.Count > 1) hits.RemoveRange(1, hits.Count - 1);
            return hits;
        }

        static bool First(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = Cast(origin, radius, direction, maxDistance, layerMask, q, false);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(ray.origin, 0f, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

        // ---- SphereCast ----
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

        // ---- Overlap ----
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var res = new List<Collider>();
            foreach (Collider c in PhysicsContacts.All())
            {
                if (!Candidate(c, layerMask, queryTriggerInteraction)) continue;
                if ((Clamp(position, c.bounds) - position).sqrMagnitude <= radius * radius) res.Add(c);
            }
            return res.ToArray();
        }
    }
}
