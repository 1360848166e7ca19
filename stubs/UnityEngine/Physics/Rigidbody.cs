// Stand-in for UnityEngine.Rigidbody and ForceMode: a body whose forces, gravity, damping and velocity are integrated each fixed step.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        float _mass = 1f;
        Vector3 _centerOfMass;
        [NonSerialized] Vector3 _velocity, _angularVelocity, _acceleration, _velocityChange;

        public Rigidbody() { Physics.Bodies.Add(this); }

        public float mass { get => _mass; set => _mass = Mathf.Max(1e-7f, value); }
        public float linearDamping { get; set; }
        public float angularDamping { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        /// <summary>False: the body's colliders take no contacts and raise no collision or trigger messages (queries still see them).</summary>
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        public bool automaticCenterOfMass { get; set; } = true;
        /// <summary>Kept as set; the stand-in simulates no inertia tensor.</summary>
        public bool automaticInertiaTensor { get; set; } = true;
        public Vector3 linearVelocity { get => _velocity; set => _velocity = value; }
        /// <summary>Radians per second, world space.</summary>
        public Vector3 angularVelocity { get => _angularVelocity; set => _angularVelocity = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }

        /// <summary>Local space; when automatic, the mean centre of the body's colliders.</summary>
        public Vector3 centerOfMass
        {
            get
            {
                if (!automaticCenterOfMass) return _centerOfMass;
                Vector3 sum = Vector3.zero;
                int n = 0;
                foreach (Collider c in GetComponentsInChildren<Collider>())
                    if (c.attachedRigidbody == this) { sum += transform.InverseTransformPoint(c.World().Center); n++; }
                return n == 0 ? Vector3.zero : sum / n;
            }
            set { _centerOfMass = value; automaticCenterOfMass = false; }
        }

        /// <summary>Applied at the next fixed step, as Unity does; a kinematic body ignores forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: _acceleration += force / _mass; break;
                case ForceMode.Acceleration: _acceleration += force; break;
                case ForceMode.Impulse: _velocityChange += force / _mass; break;
                default: _velocityChange += force; break;
            }
        }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                _velocity += ((useGravity ? Physics.gravity : Vector3.zero) + _acceleration) * dt + _velocityChange;
                _velocity *= 1f / (1f + linearDamping * dt);
                _angularVelocity = freezeRotation ? Vector3.zero : _angularVelocity * (1f / (1f + angularDamping * dt));
                Transform t = transform;
                t.position += _velocity * dt;
                float degrees = _angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (degrees > 1e-6f) t.rotation = Quaternion.AngleAxis(degrees, _angularVelocity) * t.rotation;
            }
            _acceleration = _velocityChange = Vector3.zero;
        }
    }
}
