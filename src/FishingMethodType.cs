/// <summary>
/// Fishing methods, NotComplete at 0; sent as Int32 by GeneratedWriters___Internal.sr.
/// </summary>
public enum FishingMethodType
{
    NotComplete = 0,
    Spinning = 1,
    Float = 2,
    Ground = 3,
    Fly = 4,
    Ice = 5,
}
