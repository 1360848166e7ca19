/*
 * Drives a rigidbody hung on a spring joint. It adds upward acceleration while its WaterFloater
 * reports water. When marked as the heading attachment, it also switches drag and raises water and
 * ground events, publishes its speed and keeps the joint's max distance following a shared line
 * length. While enabled, it adds its mass into a shared total. Awake caches the Rigidbody,
 * WaterFloater and SpringJoint that every later handler uses.
 */
using Obvious.Soap;
using System;
using UnityEngine;
using UnityWaterTools;

public class AttachmentBody : MonoBehaviour
{
    private Rigidbody rbody;
    public Rigidbody RBody => rbody;

    private WaterFloater waterFloater;

    [SerializeField]
    private FloatVariable bodySpeed;
    [SerializeField]
    private FloatVariable lineLength;
    [SerializeField]
    private BoolVariable isBailOpen;
    [SerializeField]
    private Vector3Variable playerForward;
    [SerializeField]
    private bool isHeadingAttach;
    public bool IsHeadingAttach => isHeadingAttach;
    [SerializeField]
    private ScriptableEventNoParam onWaterEnter;
    [SerializeField]
    private ScriptableEventNoParam onWaterExit;
    [SerializeField]
    private ScriptableEventNoParam onGroundEnter;
    [SerializeField]
    private ScriptableEventNoParam onGroundExit;

    SpringJoint springJoint;

    /// <summary>
    /// Fires for the heading attachment on each water enter or exit and on each terrain contact
    /// start or end.
    /// </summary>
    public event Action OnCollide;

    [SerializeField]
    private FloatVariable attachedTotalMass;
    [SerializeField]
    private float attachedMass;

    private void Awake()
    {
        waterFloater = GetComponent<WaterFloater>();
        rbody = GetComponent<Rigidbody>();

        waterFloater.OnWaterEnter += WaterFloater_OnWaterEnter;
        springJoint = GetComponent<SpringJoint>();
    }

    void OnEnable()
    {
        // Adding here and subtracting in OnDisable keeps the shared total balanced across toggles:
        // bodies of 1.5 and 2 give 3.5, and disabling the second returns it to 1.5.
        if (isHeadingAttach)
            attachedTotalMass.Value += attachedMass;
        if (isHeadingAttach)
            lineLength.OnValueChanged += LineLength_OnValueChanged;
    }

    void OnDisable()
    {
        if (isHeadingAttach)
            attachedTotalMass.Value -= attachedMass;
        if (isHeadingAttach)
            lineLength.OnValueChanged -= LineLength_OnValueChanged;
    }

    private void LineLength_OnValueChanged(float length)
    {
        // The joint picks up the line length only when it changes; the value current at enable
        // time is not copied in.
        springJoint.maxDistance = length;
    }

    private void WaterFloater_OnWaterEnter(bool inWater)
    {
        if (!isHeadingAttach)
            return;
        if (inWater)
        {
            // Damping of 4 in water against 0.1 out of it makes the body slow quickly once
            // submerged.
            rbody.linearDamping = 4f;
            onWaterEnter.Raise();
        }
        else
        {
            rbody.linearDamping = .1f;
            onWaterExit.Raise();
            
        }
        OnCollide?.Invoke();
    }

    void FixedUpdate()
    {
        if (waterFloater.InWater)
        {
            // Acceleration mode ignores mass, so every floating body gets the same 10 m/s² lift
            // each physics step, heading or not.
            rbody.AddForce(Vector3.up * 10f, ForceMode.Acceleration);
        }

        // Speed is published only while the bail is open, and only by the heading attachment.
        if (!isBailOpen) return;

        if (!isHeadingAttach)
            return;

        bodySpeed.Value = rbody.linearVelocity.magnitude;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!isHeadingAttach)
            return;
        // Only contacts with objects on the Terrain layer count as ground; all other collisions
        // are ignored.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Terrain"))
        {
            onGroundEnter.Raise();
            OnCollide?.Invoke();
        }

    }

    private void OnCollisionExit(Collision collision)
    {
        if (!isHeadingAttach)
            return;
        if (collision.gameObject.layer == LayerMask.NameToLayer("Terrain"))
        {
            onGroundExit.Raise();
            OnCollide?.Invoke();
        }
    }
}
