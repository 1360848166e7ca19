/// <summary>
/// Eight item categories, from Rod at 0 to Weight at 7.
/// </summary>
public enum ItemType
{
    Rod = 0,
    Reel = 1,
    Line = 2,
    Bobber = 3,
    Hook = 4,
    Lure = 5,
    Bait = 6,
    Weight = 7,
}
