/*
 * Keeps an HDRP water surface in step with shared game values. Each frame the scattering color
 * follows a gradient by time of day. A hide flag switches absorption distance between 1000 and its
 * starting value, and a quality setting picks the foam and caustics resolution. Subscriptions are
 * added in OnEnable and removed in OnDisable as a pair.
 */
using UnityEngine;
using Obvious.Soap;
using UnityEngine.Rendering.HighDefinition;
public class GameWater : MonoBehaviourSingleton<GameWater>
{
    public WaterSurface WaterSurface;
    public FloatVariable dayTime;
    public Gradient curves;


    [SerializeField] private BoolVariable isWaterHiden;
    [SerializeField] private IntVariable settings_waterQuality;

    private float defaultAbsorbption;
    private void Awake()
    {
        base.Awake();
        // This is read before any hide toggle can write 1000, so un-hiding restores the scene's
        // own distance. Awake runs before OnEnable, where the handler is attached.
        defaultAbsorbption = WaterSurface.absorptionDistance;
        SetWaterQuality();
    }

    private void OnEnable()
    {
        isWaterHiden.OnValueChanged += IsWaterHiden_OnValueChanged;
        if (settings_waterQuality != null)
        {
            settings_waterQuality.OnValueChanged += Settings_waterQuality_OnValueChanged;
        }
    }

    /// <summary>
    /// This runs only when the flag changes; its value at startup is not read here.
    /// </summary>
    private void IsWaterHiden_OnValueChanged(bool isHidden)
    {
        WaterSurface.absorptionDistance = isHidden ? 1000 : defaultAbsorbption;
    }

    private void Settings_waterQuality_OnValueChanged(int obj)
    {
        SetWaterQuality();
    }

    private void OnDisable()
    {
        isWaterHiden.OnValueChanged -= IsWaterHiden_OnValueChanged;
        if (settings_waterQuality != null)
        {
            settings_waterQuality.OnValueChanged -= Settings_waterQuality_OnValueChanged;
        }
    }

    void Update()
    {
        // Dividing by 24 maps hours onto the gradient; for example, 18 gives 0.75.
        WaterSurface.scatteringColor = curves.Evaluate(dayTime.Value / 24);
    }

    private void SetWaterQuality()
    {
        if (settings_waterQuality == null)
        {
            return;
        }
        // Levels 0 and 1 share 256 and levels 2 and 3 share 512. Any other value, or a missing
        // setting, leaves the surface unchanged.
        switch (settings_waterQuality.Value)
        {
            case 0:
                WaterSurface.foamResolution = WaterSurface.WaterDecalRegionResolution.Resolution256;
                WaterSurface.causticsResolution = WaterSurface.WaterCausticsResolution.Caustics256;
                break;
            case 1:
                WaterSurface.foamResolution = WaterSurface.WaterDecalRegionResolution.Resolution256;
                WaterSurface.causticsResolution = WaterSurface.WaterCausticsResolution.Caustics256;
                break;
            case 2:
                WaterSurface.foamResolution = WaterSurface.WaterDecalRegionResolution.Resolution512;
                WaterSurface.causticsResolution = WaterSurface.WaterCausticsResolution.Caustics512;
                break;
            case 3:
                // very high quality
                WaterSurface.foamResolution = WaterSurface.WaterDecalRegionResolution.Resolution512;
                WaterSurface.causticsResolution = WaterSurface.WaterCausticsResolution.Caustics512;
                break;
            default:
                break;
        }
    }
}
