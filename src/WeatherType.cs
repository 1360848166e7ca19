/// <summary>
/// Serializable weather conditions, sunny at 0 through snow at 4.
/// </summary>
[System.Serializable]
public enum WeatherType
{
    sunny = 0,
    cloudy = 1,
    raining = 2,
    storm = 3,
    snow = 4,
}
