/*
 * Drives HDRP fog from time of day and rain. Start clones the volume's profile and makes the copy
 * the shared profile, so edits stay off the asset; each Update sums two curve evaluations and
 * overrides the fog mean free path on that copy.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Obvious.Soap;
using UnityEngine.Rendering.HighDefinition;

public class GlobalVolumeController : MonoBehaviour
{
    [SerializeField] private Volume globalVolume;
    [SerializeField] private VolumeProfile _volumeProfile;

    public FloatVariable timeOfDay;
    public FloatVariable rainingPreset;
    public AnimationCurve dayFog;
    public AnimationCurve rainingFog;

    private UnityEngine.Rendering.HighDefinition.Fog _fog;
    private UnityEngine.Rendering.HighDefinition.CloudLayer _cloudLayer;

    void Update()
    {
        // Example: a day curve value of 50 plus a rain curve value of -20 gives a mean free path
        // of 30.
        var fogValue = (dayFog.Evaluate(timeOfDay.Value) + (rainingFog.Evaluate(rainingPreset.Value)));
        if (_volumeProfile!=null && _volumeProfile.TryGet(out UnityEngine.Rendering.HighDefinition.Fog fog))
        {
            fog.meanFreePath.Override(fogValue);
        }
    }

    private void Start()
    {
        _volumeProfile = Instantiate(globalVolume.profile);
        globalVolume.sharedProfile = _volumeProfile;
        _volumeProfile.TryGet<UnityEngine.Rendering.HighDefinition.Fog>(out _fog);
        _volumeProfile.TryGet<UnityEngine.Rendering.HighDefinition.CloudLayer>(out _cloudLayer);
    }
}
