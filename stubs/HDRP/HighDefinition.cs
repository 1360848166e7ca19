// Stand-in for HDRP's camera, light, material and volume-override types: holders of what is set.
using UnityEngine;

namespace UnityEngine.Rendering.HighDefinition
{
    public enum ShadowUpdateMode { EveryFrame = 0, OnEnable = 1, OnDemand = 2 }

    /// <summary>Shadow maps are not drawn here: the update mode is held, the level and render requests go nowhere.</summary>
    public class HDAdditionalLightData : MonoBehaviour
    {
        public ShadowUpdateMode shadowUpdateMode { get; set; }

        public void SetShadowResolutionLevel(int level)
        {
        }

        public void RequestSubShadowMapRendering(int shadowIndex)
        {
        }
    }

    public class HDAdditionalCameraData : MonoBehaviour
    {
        public enum AntialiasingMode { None, FastApproximateAntialiasing, TemporalAntialiasing, SubpixelMorphologicalAntiAliasing }

        public bool allowDynamicResolution;
        public AntialiasingMode antialiasing;
    }

    public static class HDMaterial
    {
        /// <summary>Shader keywords are not built here: every material counts as valid.</summary>
        public static bool ValidateMaterial(Material material) => material != null;
    }

    public class Fog : VolumeComponent
    {
        public MinFloatParameter meanFreePath = new MinFloatParameter(400f, 1f);
    }

    public class CloudLayer : VolumeComponent
    {
    }
}
