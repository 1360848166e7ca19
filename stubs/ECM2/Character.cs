// Stand-in for Easy Character Movement 2 (ECM2): a character that moves its transform by the direction it is given.
using UnityEngine;

namespace ECM2
{
    /// <summary>
    /// Each fixed step: velocity is the movement direction (length clamped to 1) times the mode's max speed;
    /// falling adds Physics.gravity; a jump from the ground gives jumpImpulse upward. Ground is a short downward
    /// ray against non-trigger colliders (the character's own are skipped): walking stays on it within a step up
    /// or a snap down and otherwise falls; falling lands on it; swimming and flying do not sink into it. No
    /// sideways collision. The transform is moved directly.
    /// </summary>
    public class Character : MonoBehaviour
    {
        public enum MovementMode { None, Walking, Falling, Swimming, Flying }

        public enum RotationMode { None, OrientRotationToMovement }

        const float StepOffset = 0.45f, GroundSnap = 0.1f, Contact = 0.01f;
        /// <summary>Every layer but Ignore Raycast, as Unity's default raycast mask.</summary>
        const int GroundLayers = Physics.DefaultRaycastLayers;

        public float maxWalkSpeed { get; set; } = 5f;
        public float maxSwimSpeed { get; set; } = 3f;
        public float maxFlySpeed { get; set; } = 10f;
        public float jumpImpulse { get; set; } = 6.5f;
        /// <summary>Degrees per second of OrientRotationToMovement.</summary>
        public float rotationRate { get; set; } = 540f;
        public RotationMode rotationMode { get; set; } = RotationMode.OrientRotationToMovement;

        MovementMode _mode = MovementMode.Walking;
        Vector3 _direction, _velocity;
        bool _grounded, _groundConstraint = true, _jumpPressed, _jumping;

        public Vector3 velocity => _velocity;

        public void SetVelocity(Vector3 newVelocity) => _velocity = newVelocity;

        public void SetMovementDirection(Vector3 movementDirection) => _direction = movementDirection;

        public void SetMovementMode(MovementMode newMovementMode)
        {
            _mode = newMovementMode;
            if (_mode != MovementMode.Walking && _mode != MovementMode.None) _grounded = false;
        }

        /// <summary>Off: walking does not snap down to the ground below.</summary>
        public void EnableGroundConstraint(bool enable) => _groundConstraint = enable;

        /// <summary>Jumps at the next step on the ground while walking; the press is used up by the jump.</summary>
        public void Jump() => _jumpPressed = true;

        public void StopJumping()
        {
            _jumpPressed = false;
            _jumping = false;
        }

        /// <summary>From the jump until landing or StopJumping.</summary>
        public bool IsJumping() => _jumping;

        public bool IsFalling() => _mode == MovementMode.Falling;

        /// <summary>Walking on ground at the last step (kept as it was while the mode is None).</summary>
        public bool IsGrounded() => _grounded;

        public Vector3 GetUpVector() => transform.up;

        public Vector3 GetForwardVector() => transform.forward;

        public Vector3 GetRightVector() => transform.right;

        public void TeleportPosition(Vector3 newPosition) => transform.position = newPosition;

        public void RotateTowards(Vector3 worldDirection, float maxDegreesDelta, bool updateYawOnly = true)
        {
            Vector3 up = GetUpVector();
            if (updateYawOnly) worldDirection = Vector3.ProjectOnPlane(worldDirection, up);
            if (worldDirection.sqrMagnitude < 1e-8f) return;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(worldDirection, up), maxDegreesDelta);
        }

        void FixedUpdate()
        {
            float dt = Time.deltaTime;
            if (_mode == MovementMode.None || dt <= 0f) return;

            Vector3 dir = _direction.sqrMagnitude > 1f ? _direction.normalized : _direction;
            Vector3 planar = Vector3.ProjectOnPlane(dir, Vector3.up);
            switch (_mode)
            {
                case MovementMode.Walking:
                    _velocity = planar * maxWalkSpeed;
                    if (_jumpPressed && _grounded)
                    {
                        _jumpPressed = false;
                        _jumping = true;
                        _velocity.y = jumpImpulse;
                        _mode = MovementMode.Falling;
                    }
                    break;
                case MovementMode.Falling:
                    _velocity = new Vector3(planar.x * maxWalkSpeed, _velocity.y, planar.z * maxWalkSpeed) + Physics.gravity * dt;
                    break;
                case MovementMode.Swimming:
                    _velocity = new Vector3(dir.x * maxSwimSpeed, _velocity.y, dir.z * maxSwimSpeed);
                    break;
                case MovementMode.Flying:
                    _velocity = dir * maxFlySpeed;
                    break;
            }
            if (rotationMode == RotationMode.OrientRotationToMovement) RotateTowards(planar, rotationRate * dt);

            // The ray starts a step above the new feet (or above the old ones when moving down) and reaches
            // just below the new feet, or a snap further while walking on the ground constraint.
            Vector3 from = transform.position, to = from + _velocity * dt;
            float above = StepOffset + Mathf.Max(0f, from.y - to.y);
            float below = _mode == MovementMode.Walking && _groundConstraint ? GroundSnap : Contact;
            bool onGround = Probe(to + Vector3.up * above, above + below, out RaycastHit ground);
            if (onGround)
            {
                to.y = ground.point.y;
                if (_velocity.y < 0f) _velocity.y = 0f;
                if (_mode == MovementMode.Falling)
                {
                    _mode = MovementMode.Walking;
                    _jumping = false;
                }
            }
            else if (_mode == MovementMode.Walking)
            {
                _mode = MovementMode.Falling;
            }
            _grounded = onGround && _mode == MovementMode.Walking;
            transform.position = to;
        }

        bool Probe(Vector3 origin, float distance, out RaycastHit hit)
        {
            while (distance > 0f && Physics.Raycast(origin, Vector3.down, out hit, distance, GroundLayers, QueryTriggerInteraction.Ignore))
            {
                if (!hit.collider.transform.IsChildOf(transform)) return true;
                float skip = hit.distance + 0.001f;
                origin.y -= skip;
                distance -= skip;
            }
            hit = default;
            return false;
        }
    }

    public static class Extensions
    {
        /// <summary>The vector turned from the transform's planar frame (forward flattened on upAxis) into world space.</summary>
        public static Vector3 relativeTo(this Vector3 vector3, Transform relativeToThis, Vector3 upAxis)
        {
            Vector3 forward = Vector3.ProjectOnPlane(relativeToThis.forward, upAxis);
            if (forward.sqrMagnitude < 1e-8f) forward = Vector3.ProjectOnPlane(relativeToThis.up, upAxis);
            return Quaternion.LookRotation(forward, upAxis) * vector3;
        }
    }
}
