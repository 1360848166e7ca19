/*
 * Configures a fishing bobber's rigidbody. On start it turns collisions off for two seconds. It
 * keeps the object's uniform scale tied to a shared scale setting. Callers can toggle collisions
 * together with buoyancy physics, set velocity or kinematic state, and choose which rigidbody the
 * ConfigurableJoint connects to.
 */
using Ditto;
using System.Collections;
using System.Collections.Generic;
using Obvious.Soap;
using SoapCustomVariable;
using UnityEngine;

public class BobberController : MonoBehaviourExtended
{
    [SerializeField] FSMVariable playerState;
    [OwnComponent] private Rigidbody _rbody;
    public Rigidbody rbody => _rbody;
    ConfigurableJoint joint;
    [OwnComponent] private Buoyancy _buoyancy;

    public FloatVariable bobberScaleSetting;

    IEnumerator Start()
    {
        _rbody.detectCollisions = false;
        // Applies the current scale once, since the change handler only fires on later changes.
        BobberScaleSettingOnOnValueChanged(bobberScaleSetting.Value);
        yield return new WaitForSeconds(2f);
        _rbody.detectCollisions = true;
    }

    void OnEnable()
    {
        bobberScaleSetting.OnValueChanged += BobberScaleSettingOnOnValueChanged;
    }

    void OnDisable()
    {
        bobberScaleSetting.OnValueChanged -= BobberScaleSettingOnOnValueChanged;
    }

    void BobberScaleSettingOnOnValueChanged(float size)
    {
        // A size of 1.5 gives a scale of (1.5, 1.5, 1.5).
        transform.localScale = Vector3.one * size;
    }

    public void SetDetectCollisionEnabled(bool enabled)
    {
        _rbody.detectCollisions = enabled;

        _buoyancy.EnablePhysics(enabled);
    }

    public void SetVelocity(Vector3 velocity)
    {
        _rbody.linearVelocity = velocity;
    }

    private IEnumerator _enableCollisions;

    void WaterFloater_OnWaterEnter(bool inWater)
    {
        if (inWater == true)
        {
            StartCoroutine(_enableCollisions = EnableCollisionsNextFrame());
        }
        else
        {
            StopCoroutine(_enableCollisions);
        }
    }

    internal static IEnumerator EnableCollisionsNextFrame()
    {
        while (true)
        {
            yield return null;
        }
    }

    public void SetKinematic(bool value)
    {
        GetComponent<Rigidbody>().isKinematic = value;
    }

    public void SetJoint(Rigidbody rb)
    {
        // The joint is fetched on first use and cached, so SetJoint works however early it is
        // called.
        joint = (joint == null) ? GetComponent<ConfigurableJoint>() : joint;
        joint.connectedBody = rb;
    }
}
