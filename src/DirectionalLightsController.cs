/*
 * Advances an in-game clock and renders the shadows of an HD directional light on demand, one
 * sliced update at a time. Once per update, the clock grows by frame time times TimeScale and
 * wraps at 24 into a day counter. After that, part of the shadow map is requested. Because the
 * light is switched to on-demand shadows in Awake, those requests are the only source of shadow
 * updates.
 */
using System;
using Obvious.Soap;
using QFSW.QC;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using Random = UnityEngine.Random;

public class DirectionalLightsController : MonoBehaviour, IBatchUpdate
{
    public FloatVariable DayTime;
    public IntVariable Day;
    
    [SerializeField] private HDAdditionalLightData _HDLight;
    
    public IntVariable LightQualityLevel;

    [Range(0, 1)] 
    public float sunRotationDisplacement;
    
    [SerializeField] private UpdateManager.UpdateMode _updateMode = UpdateManager.UpdateMode.Always;

    public float TimeScale = 1.0f;
    /// <summary>
    /// Index of the distant sub shadow map that was requested last. It cycles through 1, 2 and 3,
    /// and 0 is only its reset value.
    /// </summary>
    private int _cascadeToUpdate = 0;
    [SerializeField] private int _distantShadowsUpdateInterval = 2;
    private int _distantShadowsUpdateTimer;
    
    private void Awake()
    {
        SetShadowQualityLevel(LightQualityLevel.Value);
        _HDLight.shadowUpdateMode = ShadowUpdateMode.OnDemand;
    }

    public void SetShadowQualityLevel(int level) => _HDLight.SetShadowResolutionLevel(level);
    
    private void Start()
    {
        UpdateManager.RegisterSlicedUpdate(this, _updateMode);
    }

    private void OnDestroy()
    {
        UpdateManager.DeregisterSlicedUpdate(this);
    }
    
    /// <summary>
    /// A TimeScale of zero or less stops both the clock and the shadow requests.
    /// </summary>
    public void BatchUpdate()
    {
        if (TimeScale <= 0)
        {
            return;
        }

        var currentDayTime = DayTime.Value;
        currentDayTime += Time.deltaTime * TimeScale;

        // For example, 23.9 plus 0.2 gives 24.1. That becomes 0.1, and Day goes up by one.
        if (currentDayTime >= 24)
        {
            currentDayTime -= 24;
            Day.Value += 1;
        }

        DayTime.Value = currentDayTime;

        UpdateShadowMap();
        
           
    }

    /// <summary>
    /// Sub shadow map 0 is requested on every update. The other three take turns once per interval.
    /// With an interval of 2, cascade 1 is requested on update 2, cascade 2 on update 4, cascade 3
    /// on update 6 (the index then resets), and cascade 1 again on update 8.
    /// </summary>
    private void UpdateShadowMap()
    {
        _HDLight.RequestSubShadowMapRendering(0);
        
        _distantShadowsUpdateTimer++;
        if (_distantShadowsUpdateTimer < _distantShadowsUpdateInterval)
        {
            return;
        };

        _cascadeToUpdate++;
        _HDLight.RequestSubShadowMapRendering(_cascadeToUpdate);
        _distantShadowsUpdateTimer = 0;
        
        if (_cascadeToUpdate >= 3)
        {
            _cascadeToUpdate = 0;
        };
        
    }
    
    [Command]
    [CommandDescription("Set Value beetween 0 - 24")]
    public void SetDayTime(float time) => DayTime.Value = Mathf.Clamp(time, 0, 24);

    public void SetTimeScale(float value)
    {
        TimeScale = value;
    }


}
