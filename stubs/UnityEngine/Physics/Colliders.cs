// Stand-in for UnityEngine's colliders (sphere, box, capsule), Collision and ContactPoint: simple world-space shapes.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool _enabled = true;

        protected Collider() { Physics.Colliders.Add(this); }

        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this GameObject or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    foreach (Component c in t.gameObject._components)
                        if (c is Rigidbody rb && !rb._destroyed) return rb;
                return null;
            }
        }

        /// <summary>The world-space axis-aligned box around the shape.</summary>
        public Bounds bounds
        {
            get
            {
                World().Aabb(out Vector3 min, out Vector3 max);
                var b = new Bounds();
                b.SetMinMax(min, max);
                return b;
            }
        }

        /// <summary>The shape in world space, from the transform (position, rotation, lossyScale).</summary>
        internal abstract Shape World();

        internal static Vector3 AbsScale(Transform t) { Vector3 s = t.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape World()
        {
            Vector3 s = AbsScale(transform), p = transform.TransformPoint(center);
            return Shape.Capsule(p, p, radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape World()
            => Shape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size, AbsScale(transform)) * 0.5f);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis along the height: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        internal override Shape World()
        {
            Vector3 s = AbsScale(transform);
            float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float across = direction == 0 ? Mathf.Max(s.y, s.z) : direction == 2 ? Mathf.Max(s.x, s.y) : Mathf.Max(s.x, s.z);
            float r = radius * across, half = Mathf.Max(0f, height * along * 0.5f - r);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            Vector3 p = transform.TransformPoint(center), d = transform.rotation * axis * half;
            return Shape.Capsule(p - d, p + d, r);
        }
    }

    /// <summary>A 2D collider: no 2D bodies are simulated, but overlapping colliders raise the 2D trigger messages.</summary>
    public class Collider2D : Behaviour
    {
        public Collider2D() { Physics.Colliders2D.Add(this); }
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        internal virtual Vector2 HalfSize => Vector2.zero;
    }

    /// <summary>An axis-aligned box in the x/y plane, sized by its transform's scale.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 HalfSize => new Vector2(size.x * transform.lossyScale.x, size.y * transform.lossyScale.y) * 0.5f;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        /// <summary>Points from the other collider towards the receiver.</summary>
        public Vector3 normal { get; internal set; }
    }

    /// <summary>What a collision message receives: the other collider, its body and the contact.</summary>
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Body;
        internal ContactPoint[] m_Contacts;

        public GameObject gameObject => m_Body != null ? m_Body.gameObject : m_Collider != null ? m_Collider.gameObject : null;
        public ContactPoint[] contacts => m_Contacts;
    }
}
