using UFS3;
using UnityEngine;

/// <summary>
/// The reel on the rod: its handle turns with the line wound, and it holds the left hand's IK anchor
/// and the point where the line leaves the spool.
/// </summary>
public class Reel : MonoBehaviour, IInitializable<ReelData>
{
    public Transform FingersIKAnchor;
    public Transform RopeAnchorOnRoller;
    [SerializeField] private Transform _Handle;

    private ReelData _ReelData;

    public void Initialize(ReelData Value)
    {
        _ReelData = Value;
    }

    /// <summary>
    /// Turns the handle by the line speed times the gear ratio; a full turn per metre at ratio 1.
    /// </summary>
    public void SpinReel(float lineSpeed)
    {
        if (_Handle == null)
        {
            return;
        }

        float ratio = _ReelData != null ? _ReelData.GearRatio : 1f;
        _Handle.Rotate(Vector3.right, lineSpeed * ratio * 360f, Space.Self);
    }
}
