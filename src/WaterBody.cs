/*
 * Tracks whether this object is below the water surface and reports crossings. Start takes the
 * surface from the GameWater singleton; each FixedUpdate projects the current position onto it and
 * compares heights, invoking OnWaterChangeState only when the state flips.
 */
using System;
using UnityEngine;
using UnityEngine.XR;

public class WaterBody : MonoBehaviourExtended
{
    public Action<bool> OnWaterChangeState;
    bool inWater;

    public bool InWater => inWater;

    /// <summary>
    /// The surface search stops within 0.01 error or after 8 iterations.
    /// </summary>
    UnityEngine.Rendering.HighDefinition.WaterSearchParameters waterSearchParameters = new() { error = 0.01f, maxIterations = 8 };
    UnityEngine.Rendering.HighDefinition.WaterSearchResult waterSearchResult;

    public UnityEngine.Rendering.HighDefinition.WaterSurface water;

    private void Start()
    {
        water = MonoBehaviourSingleton<GameWater>.Instance.WaterSurface;
    }
    public void CheckIsInWater()
    {
       
    }

    private void FixedUpdate()
    {
        waterSearchParameters.startPositionWS = transform.position;
        waterSearchParameters.targetPositionWS = transform.position;
        water.ProjectPointOnWaterSurface(waterSearchParameters, out waterSearchResult);
        
        // Below means strictly lower than the surface; a position exactly at surface height counts
        // as out. Handlers run before inWater changes, so InWater still shows the old state inside
        // them.
        if (inWater == false && transform.position.y < waterSearchResult.projectedPositionWS.y)
        {
            OnWaterChangeState?.Invoke(true);
            inWater = true;
        }

        if (inWater == true && transform.position.y >= waterSearchResult.projectedPositionWS.y)
        {
            OnWaterChangeState?.Invoke(false);
            inWater = false;
        }
    }
}
