/*
 * A water data provider that answers height queries by projecting each point onto an HDRP
 * WaterSurface, and reports normal and flow queries as unsupported. DefaultExecutionOrder(-50)
 * runs its Unity callbacks ahead of default-order scripts.
 */
using NWH.DWP2.WaterObjects;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace NWH.DWP2.WaterData
{
    [DefaultExecutionOrder(-50)]
    public class WaterSurfaceDataProvider : WaterDataProvider
    {
        public WaterSurface targetSurface;

        /// <summary>
        /// Kept as fields so each search can start from the previous result, across points and
        /// across calls.
        /// </summary>
        private WaterSearchParameters searchParameters;
        private WaterSearchResult     searchResult;
        private Vector3               _point;

        public override bool SupportsWaterHeightQueries()
        {
            return true;
        }


        public override bool SupportsWaterNormalQueries()
        {
            return false;
        }

        public override bool SupportsWaterFlowQueries()
        {
            return false;
        }

        /// <summary>
        ///     Retrieves the water heights at the given points and writes it into the given array
        ///     (waterHeights).
        /// </summary>
        public override void GetWaterHeights(WaterObject waterObject, ref Vector3[] points, ref float[] waterHeights)
        {
            int count = points.Length;

            Debug.Log($"POINTS{count}");
            
            for (int i = 0; i < count; i++)
            {
                // Seeding each search with the last candidate location chains the searches. The
                // very first search starts from the default zero vector.
                searchParameters.startPositionWS  = searchResult.candidateLocationWS;
                searchParameters.targetPositionWS = points[i];
                // The search stops at a tolerance of 0.01 or after 8 iterations.
                searchParameters.error            = 0.01f;
                searchParameters.maxIterations    = 8;

                // If projection fails, waterHeights[i] keeps whatever the caller's array already
                // held.
                if (targetSurface.ProjectPointOnWaterSurface(searchParameters, out searchResult))
                {
                    waterHeights[i] = searchResult.candidateLocationWS.y;
                }
            }
        }
    }
}
