using UnityEngine;

/// <summary>
/// What the rod bends toward (the lure, or the hook of a float set) and how strongly; the bend
/// itself is the rod model's.
/// </summary>
public class RodIK : MonoBehaviour
{
    public Transform Target { get; private set; }
    public float Weight { get; private set; } = 1f;

    public void SetIKTarget(Transform target)
    {
        Target = target;
    }

    public void SetIkWeight(float weight)
    {
        Weight = Mathf.Clamp01(weight);
    }
}
