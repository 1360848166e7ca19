/*
 * Plays a rain particle system while the shared weather value is at least 2 and stops it below
 * that, following every change of the value while enabled.
 */
using ECM2.Examples.FirstPerson;
using QFSW.QC;
using Obvious.Soap;
using PhysicsMaterial = ECM2.PhysicsMaterial;
using UnityEngine.VFX;
using UnityEngine;

public class RainFX : MonoBehaviour
{
    public FloatVariable weather;
    [SerializeField] private ParticleSystem _particleSystem;

    private void OnEnable()
    {
        // Applied once before subscribing so the effect matches the current value without waiting
        // for a change.
        WeatherOnOnValueChanged(weather.Value);
        weather.OnValueChanged += WeatherOnOnValueChanged;
    }

    private void OnDisable()
    {
        weather.OnValueChanged -= WeatherOnOnValueChanged;
    }

    private void WeatherOnOnValueChanged(float weather)
    {
        if (weather >= 2)
        {
            _particleSystem.Play();
        }
        else
        {
            _particleSystem.Stop();
        }
    }
}
