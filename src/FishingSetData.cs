/*
 * Describes one tackle set: its fishing method, its gear slots, and a check of whether the slots
 * that method needs are all filled.
 */
using UFS3;
using UnityEngine;

[CreateAssetMenu]
public class FishingSetData : ScriptableObject
{
    public FishingMethodType SetType;
    public RodData Rod;
    public ReelData Reel;
    public LineData Line;
    public BobberData Bobber;
    public HookData Hook;
    public WeightData Weight;
    public LureData Lure;
    public BaitData Bait;

    public void ValidateSet()
    {
    }

    public bool IsSetArmed()
    {
        // The Weight slot is never required here. Any method type other than Spinning or Float
        // returns false.
        switch (SetType)
        {
            case FishingMethodType.Spinning:
                return Rod && Reel && Line && Lure;
            case FishingMethodType.Float:
                return Rod && Reel && Line && Bobber && Hook && Bait;                
        }
        return false;
    }
}
