// Stand-in for NWH Dynamic Water Physics 2's AdvancedShipController: its input and a plain propeller and rudder on the rigidbody.
using System;
using UnityEngine;

namespace NWH.DWP2.ShipController
{
    /// <summary>
    /// Each fixed step: with autoSetInput the input is read from the keys (Vertical = throttle, Horizontal = steering);
    /// throttle pushes the body along its forward (maxThrust as acceleration), and steering (scaled by forward speed)
    /// plus the bow thruster turn it about the vertical axis. A WaterObject on the body floats it.
    /// </summary>
    public class AdvancedShipController : MonoBehaviour
    {
        [Serializable]
        public class ShipInputHandler
        {
            public bool autoSetInput = true;
            public float Throttle { get; set; }
            public float Steering { get; set; }
            public float BowThruster { get; set; }
        }

        public ShipInputHandler input = new ShipInputHandler();
        public Rigidbody vehicleRigidbody;
        public float maxThrust = 4f;
        /// <summary>Degrees per second at full rudder and 1 m/s or more, or at full bow thruster.</summary>
        public float turnRate = 30f;

        void Awake()
        {
            if (vehicleRigidbody == null) vehicleRigidbody = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            if (input.autoSetInput)
            {
                input.Throttle = Input.GetAxisRaw("Vertical");
                input.Steering = Input.GetAxisRaw("Horizontal");
            }
            if (vehicleRigidbody == null) return;
            Vector3 forward = transform.forward;
            vehicleRigidbody.AddForce(forward * (Mathf.Clamp(input.Throttle, -1f, 1f) * maxThrust), ForceMode.Acceleration);
            float speed = Vector3.Dot(vehicleRigidbody.linearVelocity, forward);
            float yaw = (Mathf.Clamp(input.Steering, -1f, 1f) * Mathf.Clamp(speed, -1f, 1f) + Mathf.Clamp(input.BowThruster, -1f, 1f)) * turnRate;
            if (yaw != 0f) transform.rotation = Quaternion.AngleAxis(yaw * Time.deltaTime, Vector3.up) * transform.rotation;
        }
    }
}
