/*
 * Holds the fish a map can spawn. One entry is picked uniformly at random, and that entry's weight
 * is then rolled through a curve.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FishOnMapPreset", menuName = "Scriptable Objects/FishOnMapPreset")]
public class FishOnMapPreset : ScriptableObject
{
    public List<Fish> FishList;

    public Fish GetRandomFish()
    {
        return FishList[UnityEngine.Random.Range(0, FishList.Count)];
    }

    [Serializable]
    public class Fish
    {
        public FishData FishData;
        public Vector2 WeightRange;
        [Tooltip("x - weight, y - probality curve, must be 0f-1f values")]
        public AnimationCurve WeightCurve;

        public float GetRandomWeight()
        {
            // Example: with range (1, 5) and a curve value of 0.5, Lerp(1, 5, 0.5) gives 3.
            // Mathf.Lerp clamps curve values outside 0–1 to the range ends.
            return Mathf.Lerp(WeightRange.x, WeightRange.y, WeightCurve.Evaluate(UnityEngine.Random.Range(0f, 1f)));
        }
    }
}
