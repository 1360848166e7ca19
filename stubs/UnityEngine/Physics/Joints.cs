// Stand-in for UnityEngine's joints (ConfigurableJoint, SpringJoint): locked motion holds the body at the anchor, limited motion keeps it within reach.
using System;

namespace UnityEngine
{
    public enum ConfigurableJointMotion { Locked, Limited, Free }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        Rigidbody _connectedBody;
        [NonSerialized] Vector3 _worldPoint;
        [NonSerialized] bool _worldSet;

        public Joint() { Physics.Joints.Add(this); }

        /// <summary>Null joins the body to the world at the point where its anchor was when the body was lost.</summary>
        public Rigidbody connectedBody { get => _connectedBody; set { _connectedBody = value; _worldSet = false; } }
        /// <summary>The joint point in this body's local space.</summary>
        public Vector3 anchor { get; set; }
        /// <summary>The joint point in the connected body's local space.</summary>
        public Vector3 connectedAnchor { get; set; }

        /// <summary>How far the anchor may stray from the connected point: 0 locked, infinity free.</summary>
        internal virtual float Reach => float.PositiveInfinity;

        /// <summary>The body and the free bodies locked to it.</summary>
        static System.Collections.Generic.IEnumerable<Rigidbody> Riders(Rigidbody rb)
        {
            yield return rb;
            foreach (Joint j in Physics.Joints)
                if (j._connectedBody == rb && j.Reach <= 0f && !j._destroyed && j.gameObject.activeInHierarchy
                    && j.GetComponent<Rigidbody>() is Rigidbody rider && !rider.isKinematic)
                    yield return rider;
        }

        /// <summary>Moves the body back within reach and takes away the velocity that leads further out.</summary>
        internal void Hold()
        {
            float reach = Reach;
            Rigidbody rb = GetComponent<Rigidbody>();
            if (float.IsPositiveInfinity(reach) || rb == null || rb.isKinematic) return;
            Rigidbody other = _connectedBody != null && _connectedBody.gameObject.activeInHierarchy ? _connectedBody : null;
            Vector3 at = transform.TransformPoint(anchor), target, otherVelocity = Vector3.zero;
            if (other != null)
            {
                target = other.transform.TransformPoint(connectedAnchor);
                otherVelocity = other.linearVelocity;
            }
            else
            {
                if (!_worldSet) { _worldPoint = at; _worldSet = true; }
                target = _worldPoint;
            }
            Vector3 off = at - target;
            float dist = off.magnitude;
            if (reach <= 0f && other != null && !other.isKinematic)
            {
                // Two free bodies locked together meet where their masses put them and move on as one.
                float share = other.mass / (rb.mass + other.mass);
                transform.position -= off * share;
                other.transform.position += off * (1f - share);
                rb.linearVelocity = other.linearVelocity = (rb.linearVelocity * rb.mass + other.linearVelocity * other.mass) / (rb.mass + other.mass);
            }
            else if (reach <= 0f)
            {
                transform.position -= off;
                rb.linearVelocity = otherVelocity;
            }
            else if (dist > reach)
            {
                // What is locked to this body is held back with it.
                Vector3 n = off / dist;
                foreach (Rigidbody body in Riders(rb))
                {
                    body.transform.position -= n * (dist - reach);
                    float outward = Vector3.Dot(body.linearVelocity - otherVelocity, n);
                    if (outward > 0f) body.linearVelocity -= n * outward;
                }
            }
        }
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
        public SoftJointLimit linearLimit { get; set; }

        /// <summary>All axes locked: 0; none free: the linear limit; otherwise unconstrained.</summary>
        internal override float Reach
            => xMotion == ConfigurableJointMotion.Locked && yMotion == ConfigurableJointMotion.Locked && zMotion == ConfigurableJointMotion.Locked ? 0f
                : xMotion != ConfigurableJointMotion.Free && yMotion != ConfigurableJointMotion.Free && zMotion != ConfigurableJointMotion.Free
                    ? Mathf.Max(0f, linearLimit.limit) : float.PositiveInfinity;
    }

    /// <summary>Keeps the anchors no further apart than maxDistance.</summary>
    public class SpringJoint : Joint
    {
        public float maxDistance { get; set; }

        internal override float Reach => Mathf.Max(0f, maxDistance);
    }
}
