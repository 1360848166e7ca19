/*
 * Moves the tail IK target each frame so the tail swings with the rigidbody's turning.
 */
using UnityEngine;

public class FishIK : MonoBehaviour
{
    [SerializeField] Transform tailTarget;
    [SerializeField] Transform tailBone;
    Quaternion lastRotate;
    private Vector3 tailTargetStartPos;
    private Rigidbody rBody;

    void Start()
    {
        rBody = GetComponent<Rigidbody>();
        tailTarget.position = tailBone.position;
        tailTargetStartPos = tailTarget.localPosition;
    }

    private void LateUpdate()
    {
        // Yaw rate moves the target sideways at 0.25 per unit, and pitch rate moves it vertically
        // at -0.125. The target sits 0.3 behind its start and moves at most 30 units per second.
        Vector3 tailTargetPos = tailTargetStartPos + new Vector3(rBody.angularVelocity.y * 0.25f, -rBody.angularVelocity.x * 0.125f, -0.3f);
        tailTarget.localPosition = Vector3.MoveTowards(tailTarget.localPosition, tailTargetPos, Time.deltaTime * 30f);
    }
}
