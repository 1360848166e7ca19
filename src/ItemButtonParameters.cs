/*
 * Holds colour settings for item buttons: availability colours, plus three durability bands that a
 * durability value is mapped to by threshold.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemButtonParameters", menuName = "Scriptable Objects/ItemButtonParameters")]
public class ItemButtonParameters : ScriptableObject
{
    [Serializable]
    public struct DurabilityLevelDisplay
    {
       public float minDurability;
       public Color color;
    }

    public DurabilityLevelDisplay good;
    public DurabilityLevelDisplay average;
    public DurabilityLevelDisplay bad;

    public Color itemAvailableColor;
    public Color itemBlockedColor;

    public Color GetColor(float durability)
    {
        // Bands are tested from good downward, so thresholds must descend. For example, with good
        // at 0.7 and average at 0.3, a durability of 0.5 gives average and 0.1 gives bad.
        if(durability >= good.minDurability)
            return good.color;

        if (durability >= average.minDurability)
            return average.color;

        return bad.color;
    }
}
