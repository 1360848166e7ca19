/*
 * Answers on demand whether a point is under water. Awake falls back to the first WaterSurface in
 * the scene when none is assigned, and each IsInWater call projects a point onto it and compares
 * heights.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class WaterCheckComponent : MonoBehaviour
{
    private WaterSearchParameters waterSearchParameters = new() { error = 0.01f, maxIterations = 8 };
    private WaterSearchResult waterSearchResult;
    public WaterSurface water;

    private void Awake()
    {
        if (water == null)
        {
            water = FindFirstObjectByType<WaterSurface>();
        }
    }

    public bool IsInWater()
    {
        waterSearchParameters.startPositionWS = transform.position;
        waterSearchParameters.targetPositionWS = transform.position;
        // Both overloads share one parameters field and one result field, so each call overwrites
        // the previous result.
        water.ProjectPointOnWaterSurface(waterSearchParameters, out waterSearchResult);

        return transform.position.y < waterSearchResult.projectedPositionWS.y;
    }
    public bool IsInWater(Vector3 position)
    {
        waterSearchParameters.startPositionWS = position;
        waterSearchParameters.targetPositionWS = position;
        water.ProjectPointOnWaterSurface(waterSearchParameters, out waterSearchResult);

        // Strictly below only; a point exactly at the surface height returns false.
        return position.y < waterSearchResult.projectedPositionWS.y;
    }
}
