/*
 * Samples grid points inside a sphere around this object that sit above terrain and at or below
 * world height zero, spreading the work across frames. Generate starts the coroutine. When
 * sampling ends, OnInitialized fires and isAllPointsInitialized is set, after which GetRandomPoint
 * can draw from Points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpherePointSampler : MonoBehaviour
{
    [Header("Ustawienia sfery")]
    public float radius = 10f;
    public Vector3 spacing = new Vector3(1f, 1f, 1f);

    public LayerMask terrainMask;
    public LayerMask objectMask;

    public int updatePointPerFrame = 100;

    public List<Vector3> Points;

    public bool isAllPointsInitialized;
    public bool isDebugModeEnabled;

    public event Action OnInitialized;

    public void Generate()
    {
        StartCoroutine(OptimizationPointsDrawing());
    }

    IEnumerator OptimizationPointsDrawing()
    {
        int iterator = updatePointPerFrame;

        Points.Clear();

        // Each x,z column is scanned from the top down. A downward raycast that hits terrain
        // within one y step ends the column, so no points below the terrain surface are added. All
        // spacing components must be positive for the loops to end.
        for (float x = -radius; x < radius; x += spacing.x)
        {
            for (float z = -radius; z < radius; z += spacing.z)
            {
                for (float y = radius; y > -radius; y -= spacing.y)
                {
                    Vector3 pos = new Vector3(x, y, z) + transform.position; ;

                    if (Physics.Raycast(pos, Vector3.down, spacing.y, terrainMask))
                    {
                        break;
                    }
                    else if (Vector3.Distance(pos, transform.position) <= radius && pos.y <= 0)
                    {
                        Points.Add(pos);

                        // Yields a frame after every updatePointPerFrame added points; with 100
                        // per frame, 250 points yield twice.
                        if (--iterator == 0)
                        {
                            yield return null;
                            iterator = updatePointPerFrame;
                        }
                    }
                }
            }
        }

        // The event fires before the flag is set, so handlers still read isAllPointsInitialized as
        // false.
        OnInitialized?.Invoke();
        isAllPointsInitialized = true;
    }

    private void OnDrawGizmos()
    {
        if (!isDebugModeEnabled)
        {
            return;
        }

        Gizmos.color = new Color(1, 1, 1, 0.2f);
        Gizmos.DrawSphere(transform.position, radius);

        if (Points != null &&  Points.Count > 0)
        {
            foreach (var pos in Points)
            {
                Gizmos.DrawSphere(pos, 0.2f);
            }
        }


    }

    public Vector3 GetRandomPoint()
    {
        // Points must be non-empty. Range(0, Count) never returns Count, so any index it gives is
        // in range.
        return Points[UnityEngine.Random.Range(0, Points.Count)];
    }
}
