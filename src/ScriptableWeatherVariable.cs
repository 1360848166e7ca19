using Obvious.Soap;
using UnityEngine;

/// <summary>
/// Obvious Soap variable asset that holds the current WeatherType.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_variable_WeatherType", menuName = "Soap/ScriptableVariables/" + nameof(WeatherType))]
public class ScriptableWeatherVariable : ScriptableVariable<WeatherType>
{
}
