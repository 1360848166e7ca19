// Stand-in for HDRP water (UnityEngine.Rendering.HighDefinition): a flat water surface at its object's height.
using UnityEngine;

namespace UnityEngine.Rendering.HighDefinition
{
    public struct WaterSearchParameters
    {
        /// <summary>The first guess of the search.</summary>
        public Vector3 startPositionWS;
        /// <summary>The point projected onto the surface.</summary>
        public Vector3 targetPositionWS;
        public float error;
        public int maxIterations;
    }

    public struct WaterSearchResult
    {
        /// <summary>The surface point straight above or below the target.</summary>
        public Vector3 projectedPositionWS;
        /// <summary>The undisplaced surface point that lands on the projected one.</summary>
        public Vector3 candidateLocationWS;
    }

    /// <summary>A flat, still water surface at transform.position.y; its look settings are held.</summary>
    public class WaterSurface : MonoBehaviour
    {
        public enum WaterDecalRegionResolution { Resolution256 = 256, Resolution512 = 512 }

        public enum WaterCausticsResolution { Caustics256 = 256, Caustics512 = 512 }

        public float absorptionDistance = 5f;
        public Color scatteringColor = new Color(0f, 0.27f, 0.23f);
        public WaterDecalRegionResolution foamResolution = WaterDecalRegionResolution.Resolution512;
        public WaterCausticsResolution causticsResolution = WaterCausticsResolution.Caustics256;

        /// <summary>Flat water needs no iterations: both results are the target at the surface height.</summary>
        public bool ProjectPointOnWaterSurface(WaterSearchParameters wsp, out WaterSearchResult sr)
        {
            Vector3 p = wsp.targetPositionWS;
            p.y = transform.position.y;
            sr = new WaterSearchResult { projectedPositionWS = p, candidateLocationWS = p };
            return true;
        }
    }

    /// <summary>A ripple stamped on the water; its amplitude is held.</summary>
    public class WaterDecal : MonoBehaviour
    {
        public float amplitude = 1f;
    }
}
