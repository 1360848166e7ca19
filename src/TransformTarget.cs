/*
 * Initialize stores a target and adds a kinematic, gravity-free Rigidbody, and each LateUpdate
 * then eases this object's position toward the target's position.
 */
using UnityEngine;

public class TransformTarget : MonoBehaviour
{
    public Transform Target;
    private Rigidbody _Rb;
    public Rigidbody RBody { get => _Rb; }

    public void Initialize(Transform target)
    {
        Target = target;
        _Rb = gameObject.AddComponent<Rigidbody>();
        _Rb.useGravity = false;
        _Rb.isKinematic = true;
        _Rb.mass = 1f;
    }

    public void DestroyHandler()
    {
        Destroy(gameObject);
    }

    private void LateUpdate()
    {
        if (Target == null) return;

        Target.GetPositionAndRotation(out Vector3 pos, out Quaternion rot);

        // The factor is deltaTime times 60: at 60 fps it is 1 and the object snaps to the target,
        // and at 120 fps it moves halfway; Lerp clamps larger factors to 1.
        transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * 60f);
    }
}
