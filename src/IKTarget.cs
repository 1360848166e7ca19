/*
 * Marks a transform as an IK target and records which hand it is for.
 */
using UnityEngine;

public class IKTarget : MonoBehaviour
{
    public enum BoneConstraint
    {
        LeftHand,
        RightHand
    };

    public BoneConstraint BoneTarget;
}
