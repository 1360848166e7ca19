/// <summary>
/// Enumerates five camera views, numbered 0 through 4.
/// </summary>
public enum CameraViewType
{
    FPP = 0,
    TPP = 1,
    Inventory = 2,
    Lure = 3,
    Boat = 4,
}
