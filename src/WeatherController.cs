/*
 * Runs an in-game clock and drives sun and moon lights from it. Update advances dayTime by scaled
 * frame time and wraps it at 24. Each change to dayTime reaches DayTime_OnValueChanged, which
 * writes an "H:MM" string and samples four curves for sun intensity, colour temperature, sun pitch
 * and moon intensity. CreateAnimationCurves rebuilds those curves from dayTimeSettingList.
 * WaitDelayTime instead blends the lights from the current setting to the entry at
 * currentSettingID. Change handlers are subscribed in OnEnable and removed in OnDisable.
 */
using DG.Tweening;
using Obvious.Soap;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WeatherController : MonoBehaviourSingleton<WeatherController>
{
    [SerializeField] ScriptableWeatherVariable weather;
    [SerializeField] FloatVariable temperature;
    [SerializeField] FloatVariable windSpeed;
    [SerializeField] Vector2Variable windDirection;

    [SerializeField] FloatVariable dayTime;
    [SerializeField] FloatVariable timeScale;
    [SerializeField] StringVariable dayTimeConverted;

    public float DayChangeTime = 0.35f;
    [SerializeField] Light sunLight;
    [SerializeField] Light moonLight;

    public DayTimeSetting dayTimeSetting;
    public List<DayTimeSetting> dayTimeSettingList;

    public int currentSettingID = 0;

    bool isWaitingForEndDay;

    bool isWeatherChange;

    [SerializeField] AnimationCurve sunLightCurve;
    [SerializeField] AnimationCurve sunXCurve;
    [SerializeField] AnimationCurve sunColorTempCurve;
    [SerializeField] AnimationCurve moonLightCurve;


    private void OnEnable()
    {
        Initialize();

        windSpeed.OnValueChanged += WindSpeed_OnValueChanged;
        temperature.OnValueChanged += Temperature_OnValueChanged;
        windDirection.OnValueChanged += WindDirection_OnValueChanged;
        weather.OnValueChanged += Weather_OnValueChanged;
        dayTime.OnValueChanged += DayTime_OnValueChanged;

    }

    private void OnDisable()
    {
        windSpeed.OnValueChanged -= WindSpeed_OnValueChanged;
        temperature.OnValueChanged -= Temperature_OnValueChanged;
        windDirection.OnValueChanged -= WindDirection_OnValueChanged;
        weather.OnValueChanged -= Weather_OnValueChanged;
        dayTime.OnValueChanged -= DayTime_OnValueChanged;
    }

    private void Update()
    {
        // Example: 23.9 + 0.2 gives 24.1, which the wrap turns into 0.1; each assignment to
        // dayTime.Value can raise its change handler, so the handler may briefly see 24.1.
        dayTime.Value += Time.deltaTime * timeScale.Value;

        if (dayTime.Value >= 24) 
        {
            dayTime.Value -= 24;
            isWaitingForEndDay = false;
            
        }
    }

    /// <summary>
    /// lerpedTime rises by timeScale per second, so a blend lasts about 1/timeScale seconds
    /// (timeScale 0.5 gives about 2 s); with timeScale at zero it never advances and the loop keeps
    /// running.
    /// </summary>
    System.Collections.IEnumerator WaitDelayTime()
    {
        float lerpedTime = 0;

        // currentSettingID must be a valid index into dayTimeSettingList.
        var nextSetting = dayTimeSettingList[currentSettingID];

        while (lerpedTime <= 1)
        {
            float sunLightIntensity = Mathf.Lerp(dayTimeSetting.SunIntensity, nextSetting.SunIntensity, lerpedTime);
            float moonLightIntensity = Mathf.Lerp(dayTimeSetting.MoonIntesity, nextSetting.MoonIntesity, lerpedTime);

            float sunColorTemp = Mathf.Lerp(dayTimeSetting.ColorTemp, nextSetting.ColorTemp, lerpedTime);
            float sunDirectionX = Mathf.Lerp(dayTimeSetting.SunX, nextSetting.SunX, lerpedTime);


            sunLight.intensity = sunLightIntensity;
            sunLight.colorTemperature = sunColorTemp;
            moonLight.intensity = moonLightIntensity;

            Vector3 dir = new Vector3(0, 0, 0);
            // For a sunrise setting, the sun pitch jumps straight to the target instead of
            // blending.
            dir.x = nextSetting.IsSunArise? nextSetting.SunX : sunDirectionX;

            sunLight.transform.localEulerAngles = dir;

            lerpedTime += Time.deltaTime * timeScale.Value;
            yield return null;
        }

        // Storing the target makes the next blend start from where this one ended.
        dayTimeSetting = nextSetting;
    }

    /// <summary>
    /// Adds one key per setting at its Time on each curve; PingPong makes times past the last key
    /// mirror back along the curve instead of holding the final value.
    /// </summary>
    private void CreateAnimationCurves()
    {
        sunLightCurve.ClearKeys();
        sunXCurve.ClearKeys();
        sunColorTempCurve.ClearKeys();
        moonLightCurve.ClearKeys();

        foreach (var timeSetting in dayTimeSettingList)
        {
            sunLightCurve.AddKey(   timeSetting.Time, timeSetting.SunIntensity);
            sunXCurve.AddKey(       timeSetting.Time, timeSetting.SunX);
            sunColorTempCurve.AddKey(timeSetting.Time, timeSetting.ColorTemp);
            moonLightCurve.AddKey(  timeSetting.Time, timeSetting.MoonIntesity);
            sunLightCurve.postWrapMode = WrapMode.PingPong;
            sunXCurve.postWrapMode = WrapMode.PingPong;
            sunColorTempCurve.postWrapMode = WrapMode.PingPong;
            moonLightCurve.postWrapMode = WrapMode.PingPong;
        }
    }

    private void DayTime_OnValueChanged(float currentDayTime)
    {
        

        float val = currentDayTime;

        // Example: 13.75 gives hours 13 and minutes floor(60·0.75) = 45, so "13:45"; 9.05 gives
        // "9:03", because minutes are padded to two digits and hours are not.
        float hours = Mathf.Floor(val);
        int minutes =(int)Mathf.Floor(60 * (val % 1));

        dayTimeConverted.Value = $"{hours}:{minutes.ToString("D2")}";


        sunLight.intensity          = sunLightCurve.Evaluate(dayTime.Value);
        sunLight.colorTemperature   = sunColorTempCurve.Evaluate(dayTime.Value);
        moonLight.intensity         = moonLightCurve.Evaluate(dayTime.Value);

        sunLight.transform.localEulerAngles = new Vector3(sunXCurve.Evaluate(dayTime.Value), 0, 0);

    }

    private void Weather_OnValueChanged(WeatherType obj)
    {
    }

    private void WindDirection_OnValueChanged(Vector2 direction)
    {
        
        // SignedAngle returns degrees from +x in the range -180..180, counter-clockwise positive,
        // so (0, 1) logs 90.
        var normalized = direction.normalized;

        Debug.Log($"TEST: {Vector2.SignedAngle(Vector2.right, normalized)}");
    }

    private void Temperature_OnValueChanged(float obj)
    {
    }

    private void WindSpeed_OnValueChanged(float value)
    {

    }

    private void Initialize()
    {

    }

    /// <summary>
    /// One lighting keyframe at an hour of the day. Its values feed the curves and the
    /// WaitDelayTime blend, and IsSunArise makes the sun pitch snap rather than blend.
    /// </summary>
    [Serializable]
    public class DayTimeSetting
    {
        [Range(0, 24)]
        public float Time;
        public float SunX;
        public float MoonIntesity;
        public float SunIntensity;
        public float ColorTemp;
        public bool IsSunArise;
    }
}
