// Stand-in for UnityEngine.Physics: the fixed step (bodies, joints, contacts, collision and trigger messages) and ray and overlap queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        /// <summary>The hit body's transform, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0;
        /// <summary>Solid colliders this close count as touching, so a resting body keeps its contact.</summary>
        const float ContactOffset = 0.01f;
        /// <summary>Unity's default material friction.</summary>
        const float Friction = 0.6f;
        static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        internal static readonly List<Joint> Joints = new List<Joint>();
        static Dictionary<(int, int), Pair> _touching = new Dictionary<(int, int), Pair>();
        internal static readonly List<Collider2D> Colliders2D = new List<Collider2D>();
        static HashSet<(Collider2D, Collider2D)> _touching2D = new HashSet<(Collider2D, Collider2D)>();

        public static Vector3 gravity { get; set; } = DefaultGravity;

        /// <summary>One fixed step: integrate bodies, hold joints, separate contacts, then send exit, enter and stay messages.</summary>
        public static void Simulate(float step)
        {
            if (step <= 0f) return;
            Colliders.RemoveAll(c => c._destroyed);
            Bodies.RemoveAll(b => b._destroyed);
            Joints.RemoveAll(j => j._destroyed);
            foreach (Rigidbody rb in Bodies) if (Live(rb)) rb.Integrate(step);
            // Locked pairs first, then the limits, which carry what is locked to their bodies.
            foreach (Joint j in Joints.OrderBy(j => j.Reach > 0f ? 1 : 0).ToList()) if (Live(j)) j.Hold();
            Contacts();
            Triggers2D();
        }

        /// <summary>OnTriggerEnter2D / OnTriggerExit2D for 2D boxes that start or stop overlapping, one of them a trigger.</summary>
        static void Triggers2D()
        {
            Colliders2D.RemoveAll(c => c._destroyed);
            var live = Colliders2D.Where(c => Live(c) && c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    Vector2 d = (Vector2)(a.transform.position - b.transform.position) + a.offset - b.offset, reach = a.HalfSize + b.HalfSize;
                    // Unity needs a Rigidbody2D on one side and checks the 2D layer collision
                    // matrix. This stub tests any two enabled boxes, placed axis-aligned at
                    // transform position plus offset, so rotation is ignored.
                    if ((a.isTrigger || b.isTrigger) && Mathf.Abs(d.x) <= reach.x && Mathf.Abs(d.y) <= reach.y) now.Add((a, b));
                }
            foreach (var (a, b) in _touching2D.Where(p => !now.Contains(p)).ToList())
            {
                if (!a._destroyed && !b._destroyed) { Send(a.gameObject, "OnTriggerExit2D", b); Send(b.gameObject, "OnTriggerExit2D", a); }
            }
            // OnTriggerStay2D is never sent here, whereas Unity sends it each step while a trigger
            // pair keeps overlapping.
            foreach (var (a, b) in now.Where(p => !_touching2D.Contains(p)).ToList())
            {
                Send(a.gameObject, "OnTriggerEnter2D", b);
                Send(b.gameObject, "OnTriggerEnter2D", a);
            }
            _touching2D = now;
        }

        internal static void ResetAll()
        {
            Colliders.Clear(); Bodies.Clear(); Joints.Clear(); _touching.Clear(); Colliders2D.Clear(); _touching2D.Clear();
            gravity = DefaultGravity;
        }

        static bool Live(Component c) => !c._destroyed && c.gameObject != null && c.gameObject.activeInHierarchy;
        static bool Live(Collider c) => Live((Component)c) && c.enabled;

        // ---------------- queries ----------------
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>The nearest collider along the ray; a collider the ray starts inside is not hit, as in Unity.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        /// <summary>Fills results nearest first and returns how many were stored.</summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Unity gives no set order for non-alloc hits, but this stub always stores them
            // nearest first.
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(Shape.Capsule(position, position, radius), layerMask, queryTriggerInteraction);

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(Shape.Box(center, orientation, new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z))),
                layerMask, queryTriggerInteraction);

        /// <summary>Enabled colliders on active objects, in the mask; triggers unless the query ignores them.</summary>
        static bool Accept(Collider c, int mask, QueryTriggerInteraction q)
            => Live(c) && (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);

        /// <summary>
        /// Cast and Overlap let triggers through under UseGlobal, as Unity does with its default
        /// queriesHitTriggers of true. This stub has no such setting, so only Ignore leaves
        /// triggers out.
        /// </summary>
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-9f) return hits;
            Vector3 d = direction / length;
            foreach (Collider c in Colliders)
                if (Accept(c, mask, q) && c.World().Ray(origin, d, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { m_Collider = c, point = origin + d * t, normal = n, distance = t });
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static Collider[] Overlap(Shape shape, int mask, QueryTriggerInteraction q)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders)
                if (Accept(c, mask, q) && c.World().Depth(shape, out _, out _) > 0f) found.Add(c);
            return found.ToArray();
        }

        // ---------------- contacts ----------------
        sealed class Part
        {
            public Collider C;
            public Rigidbody Body;
            public bool Dynamic;
            public Shape S;
            public Vector3 Min, Max;
        }

        /// <summary>A touching pair; the normal points from B towards A.</summary>
        struct Pair
        {
            public Collider A, B;
            public bool Trigger;
            public Vector3 Normal, Point;
        }

        static void Contacts()
        {
            var parts = new List<Part>();
            foreach (Collider c in Colliders)
            {
                if (!Live(c)) continue;
                Rigidbody rb = c.attachedRigidbody;
                if (rb != null && !rb.detectCollisions) continue;
                var p = new Part { C = c, Body = rb, Dynamic = rb != null && !rb.isKinematic, S = c.World() };
                p.S.Aabb(out p.Min, out p.Max);
                parts.Add(p);
            }
            var now = new Dictionary<(int, int), Pair>();
            for (int i = 0; i < parts.Count; i++)
            {
                Part a = parts[i];
                if (a.Body == null) continue;
                for (int j = 0; j < parts.Count; j++)
                {
                    Part b = parts[j];
                    if (j == i || ReferenceEquals(a.Body, b.Body) || (b.Body != null && j < i)) continue;
                    if (!LayersCollide(a.C.gameObject.layer, b.C.gameObject.layer)) continue;
                    bool trigger = a.C.isTrigger || b.C.isTrigger;
                    if (!trigger && !a.Dynamic && !b.Dynamic) continue;
                    float margin = trigger ? 0f : ContactOffset;
                    if (a.Min.x > b.Max.x + margin || b.Min.x > a.Max.x + margin || a.Min.y > b.Max.y + margin
                        || b.Min.y > a.Max.y + margin || a.Min.z > b.Max.z + margin || b.Min.z > a.Max.z + margin) continue;
                    float depth = a.S.Depth(b.S, out Vector3 n, out Vector3 point);
                    if (depth <= -margin) continue;
                    if (!trigger && depth > 0f) Separate(parts, a, b, n, depth);
                    bool swap = a.C.GetInstanceID() > b.C.GetInstanceID();
                    var touch = new Pair { A = swap ? b.C : a.C, B = swap ? a.C : b.C, Trigger = trigger, Normal = swap ? -n : n, Point = point };
                    now[(touch.A.GetInstanceID(), touch.B.GetInstanceID())] = touch;
                }
            }
            Dictionary<(int, int), Pair> before = _touching;
            _touching = now;
            foreach (var kv in before) if (!now.ContainsKey(kv.Key)) Notify(kv.Value, "Exit");
            foreach (var kv in now) Notify(kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
        }

        /// <summary>The project's layer collision matrix: a fish and a lure (whose sphere grows as the fish's sight of it) pass through each other.</summary>
        static bool LayersCollide(int a, int b)
        {
            // Unity takes its layer matrix from project settings and Physics.IgnoreLayerCollision.
            // Here only the Fish and Lure layers are kept apart, and every other pair collides.
            int fish = LayerMask.NameToLayer("Fish"), lure = LayerMask.NameToLayer("Lure");
            return !(a == fish && b == lure || a == lure && b == fish);
        }

        /// <summary>
        /// Pushes the dynamic side(s) apart along n (from b towards a), shared by inverse mass, takes away the closing
        /// velocity (no bounce) and, by friction, up to Friction times that much of the sliding velocity.
        /// </summary>
        static void Separate(List<Part> parts, Part a, Part b, Vector3 n, float depth)
        {
            float wa = a.Dynamic ? 1f / a.Body.mass : 0f, wb = b.Dynamic ? 1f / b.Body.mass : 0f, share = wa / (wa + wb);
            Vector3 va = a.Dynamic ? a.Body.linearVelocity : Vector3.zero, vb = b.Dynamic ? b.Body.linearVelocity : Vector3.zero;
            Vector3 rel = va - vb, slide = rel - n * Vector3.Dot(rel, n);
            float closing = Math.Min(0f, Vector3.Dot(rel, n)), speed = slide.magnitude;
            Vector3 dv = n * closing + (speed > 1e-6f ? slide * (Math.Min(speed, -closing * Friction) / speed) : Vector3.zero);
            if (a.Dynamic) Push(parts, a.Body, n * (depth * share), -dv * share);
            if (b.Dynamic) Push(parts, b.Body, -n * (depth * (1f - share)), dv * (1f - share));
        }

        static void Push(List<Part> parts, Rigidbody body, Vector3 delta, Vector3 dv)
        {
            body.transform.position += delta;
            body.linearVelocity += dv;
            foreach (Part p in parts)
                if (ReferenceEquals(p.Body, body)) { p.S.Move(delta); p.Min += delta; p.Max += delta; }
        }

        static void Notify(Pair t, string phase)
        {
            string message = (t.Trigger ? "OnTrigger" : "OnCollision") + phase;
            bool exit = phase == "Exit";
            Deliver(t.A, t.B, message, t, t.Normal, exit);
            Deliver(t.B, t.A, message, t, -t.Normal, exit);
        }

        /// <summary>To the MonoBehaviours of self's GameObject and of its body's GameObject when that is another one.</summary>
        static void Deliver(Collider self, Collider other, string message, Pair t, Vector3 normal, bool exit)
        {
            if (self._destroyed || other._destroyed) return;
            object arg = other;
            if (!t.Trigger)
                arg = new Collision
                {
                    m_Collider = other, m_Body = other.attachedRigidbody,
                    m_Contacts = exit ? new ContactPoint[0] : new[] { new ContactPoint { point = t.Point, normal = normal } },
                };
            Rigidbody rb = self.attachedRigidbody;
            Send(self.gameObject, message, arg);
            if (rb != null && rb.gameObject != self.gameObject) Send(rb.gameObject, message, arg);
        }

        static void Send(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go._components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) Messages.Send(mb, message, arg);
        }
    }

    /// <summary>A world shape: a capsule (segment A-B, radius R; a sphere when A == B) or an oriented box (centre A, rotation, half extents).</summary>
    internal struct Shape
    {
        public bool IsBox;
        public Vector3 A, B, Half;
        public float R;
        public Quaternion Rot;

        public static Shape Capsule(Vector3 a, Vector3 b, float r) => new Shape { A = a, B = b, R = r, Rot = Quaternion.identity };
        public static Shape Box(Vector3 c, Quaternion rot, Vector3 half) => new Shape { IsBox = true, A = c, B = c, Rot = rot, Half = half };

        public Vector3 Center => (A + B) * 0.5f;
        Vector3 Axis(int i) => Rot * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
        static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        public void Move(Vector3 d) { A += d; B += d; }

        public void Aabb(out Vector3 min, out Vector3 max)
        {
            Vector3 e = IsBox ? Abs(Axis(0)) * Half.x + Abs(Axis(1)) * Half.y + Abs(Axis(2)) * Half.z : Vector3.one * R;
            min = Vector3.Min(A, B) - e;
            max = Vector3.Max(A, B) + e;
        }

        Vector3 BoxPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(Rot) * (p - A);
            return A + Rot * new Vector3(Mathf.Clamp(l.x, -Half.x, Half.x), Mathf.Clamp(l.y, -Half.y, Half.y), Mathf.Clamp(l.z, -Half.z, Half.z));
        }

        Vector3 SegmentPoint(Vector3 p)
        {
            Vector3 ab = B - A;
            float m = ab.sqrMagnitude;
            return m < 1e-12f ? A : A + ab * Mathf.Clamp01(Vector3.Dot(p - A, ab) / m);
        }

        /// <summary>How deep this shape sinks into o (negative: the gap), the normal from o towards this shape, and a contact point.</summary>
        public float Depth(in Shape o, out Vector3 normal, out Vector3 point)
        {
            if (IsBox && o.IsBox) return BoxBox(this, o, out normal, out point);
            if (IsBox)
            {
                float d = CapsuleBox(o, this, out normal, out point);
                normal = -normal;
                return d;
            }
            if (o.IsBox) return CapsuleBox(this, o, out normal, out point);
            // Closest points of the two segments, by alternating projections.
            Vector3 p = SegmentPoint(o.Center), q = p;
            for (int i = 0; i < 6; i++) { q = o.SegmentPoint(p); p = SegmentPoint(q); }
            q = o.SegmentPoint(p);
            float len = (p - q).magnitude;
            normal = len > 1e-6f ? (p - q) / len : Vector3.up;
            point = q + normal * o.R;
            return R + o.R - len;
        }

        static float CapsuleBox(in Shape c, in Shape box, out Vector3 normal, out Vector3 point)
        {
            Vector3 p = c.Center;
            for (int i = 0; i < 4; i++) p = c.SegmentPoint(box.BoxPoint(p));
            Vector3 q = box.BoxPoint(p);
            float len = (p - q).magnitude;
            if (len > 1e-6f)
            {
                normal = (p - q) / len;
                point = q;
                return c.R - len;
            }
            // The segment reaches inside the box: leave through the nearest face.
            Vector3 l = Quaternion.Inverse(box.Rot) * (p - box.A);
            int k = 0;
            float gap = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float g = At(box.Half, i) - Math.Abs(At(l, i));
                if (g < gap) { gap = g; k = i; }
            }
            normal = box.Axis(k) * (At(l, k) < 0f ? -1f : 1f);
            point = p + normal * gap;
            return c.R + gap;
        }

        /// <summary>Separating axes: the smallest overlap over the 15 axes of two oriented boxes.</summary>
        static float BoxBox(in Shape s, in Shape o, out Vector3 normal, out Vector3 point)
        {
            Vector3 t = s.A - o.A;
            float best = float.MaxValue;
            normal = Vector3.up;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l = i < 3 ? s.Axis(i) : i < 6 ? o.Axis(i - 3) : Vector3.Cross(s.Axis((i - 6) / 3), o.Axis((i - 6) % 3));
                float m = l.magnitude;
                if (m < 1e-4f) continue;
                l /= m;
                float side = Vector3.Dot(t, l), overlap = s.Extent(l) + o.Extent(l) - Math.Abs(side);
                if (overlap < best) { best = overlap; normal = side < 0f ? -l : l; }
            }
            point = o.BoxPoint(s.A);
            return best;
        }

        float Extent(Vector3 l) => Math.Abs(Vector3.Dot(Axis(0), l)) * Half.x + Math.Abs(Vector3.Dot(Axis(1), l)) * Half.y + Math.Abs(Vector3.Dot(Axis(2), l)) * Half.z;

        /// <summary>Where a ray (unit direction) from outside first enters the shape.</summary>
        public bool Ray(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity;
            normal = Vector3.zero;
            if (IsBox)
            {
                Quaternion inv = Quaternion.Inverse(Rot);
                Vector3 lo = inv * (origin - A), ld = inv * dir;
                float near = float.NegativeInfinity, far = float.PositiveInfinity, sign = 1f;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    float o = At(lo, i), d = At(ld, i), h = At(Half, i);
                    if (Math.Abs(d) < 1e-9f)
                    {
                        if (Math.Abs(o) > h) return false;
                        continue;
                    }
                    float t1 = (-h - o) / d, t2 = (h - o) / d;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near) { near = t1; axis = i; sign = d > 0f ? -1f : 1f; }
                    far = Math.Min(far, t2);
                }
                if (near > far || near < 0f) return false;
                t = near;
                normal = Axis(axis) * sign;
                return true;
            }
            if ((origin - SegmentPoint(origin)).magnitude < R) return false;
            // The capsule is the union of its end spheres and its side: the first entry of any of them.
            SphereRay(A, origin, dir, ref t);
            SphereRay(B, origin, dir, ref t);
            Vector3 ba = B - A, oa = origin - A;
            float baba = ba.sqrMagnitude, bard = Vector3.Dot(ba, dir), baoa = Vector3.Dot(ba, oa);
            float a = baba - bard * bard, b = baba * Vector3.Dot(dir, oa) - baoa * bard, c = baba * oa.sqrMagnitude - baoa * baoa - R * R * baba;
            float h2 = b * b - a * c;
            if (a > 1e-9f && h2 >= 0f)
            {
                float ts = (-b - (float)Math.Sqrt(h2)) / a, y = baoa + ts * bard;
                if (ts >= 0f && y > 0f && y < baba && ts < t) t = ts;
            }
            if (float.IsPositiveInfinity(t)) return false;
            Vector3 hit = origin + dir * t;
            normal = (hit - SegmentPoint(hit)).normalized;
            return true;
        }

        void SphereRay(Vector3 center, Vector3 origin, Vector3 dir, ref float t)
        {
            Vector3 oc = origin - center;
            float b = Vector3.Dot(oc, dir), h = b * b - (oc.sqrMagnitude - R * R);
            if (h < 0f) return;
            float ts = -b - (float)Math.Sqrt(h);
            if (ts >= 0f && ts < t) t = ts;
        }
    }
}
