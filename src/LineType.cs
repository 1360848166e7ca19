/// <summary>
/// Line categories; separate from the UFS3.LineType enum, which lists line materials.
/// </summary>
public enum LineType
{
    Spinning = 0,
    Float = 1,
    Feeder = 2,
    Fly = 3,
    Ice = 4,
}
