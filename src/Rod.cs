/*
 * Rod component holding the tip rigidbody, the reel seat and the rod data. Awake fetches the RodIK
 * and RodGuides on the same object; RodPower and Length read the data passed to Initialize.
 */
using UFS3;
using UnityEngine;

public class Rod : MonoBehaviour, IInitializable<RodData>
{
    [SerializeField] private Rigidbody rodTip;
    [SerializeField] private Transform seatClamp;
    private RodGuides rodGuides;
    private RodIK rodIk;

    public Transform RodTipStatic;
    public RodGuides RodGuides => rodGuides;
    public Rigidbody RodTipBone => rodTip;
    public float RodPower => _RodData.strength;
    public float Length => _RodData.length;

    private RodData _RodData;

    public void AttachReel(Transform reel)
    {
        // Parenting and then zeroing the local pose snaps the reel exactly onto the seat clamp.
        reel.parent = seatClamp;
        reel.localPosition = Vector3.zero;
        reel.localRotation = Quaternion.identity;
    }

    void Awake()
    {
        rodIk = GetComponent<RodIK>();
        rodGuides = GetComponent<RodGuides>();
    }

    public void SetIKTarget(Transform target)
    {
        rodIk.SetIKTarget(target);
    }

    public void Initialize(RodData Value)
    {
        _RodData = Value;
    }
}
