// Stand-in for the HDRP water samples' Buoyancy script (with the project's EnablePhysics switch): floats its
// Rigidbody at the target water surface's height.
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class Buoyancy : MonoBehaviour
{
    public WaterSurface targetSurface;
    public float depthBeforeSubmerged = 0.1f;
    bool _physicsEnabled = true;
    Rigidbody _body;

    public void EnablePhysics(bool enable) => _physicsEnabled = enable;

    void FixedUpdate()
    {
        if (!_physicsEnabled || targetSurface == null) return;
        _body ??= GetComponent<Rigidbody>();
        if (_body == null || _body.isKinematic) return;
        float depth = targetSurface.transform.position.y - transform.position.y;
        if (depth <= 0f) return;
        float lift = Mathf.Clamp01(depth / depthBeforeSubmerged) * 2f * -Physics.gravity.y;
        _body.AddForce(Vector3.up * lift - _body.linearVelocity * 4f, ForceMode.Acceleration);
    }
}
