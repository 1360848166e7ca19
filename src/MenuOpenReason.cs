/// <summary>
/// Serializable reason a menu was opened: Home or Inventory.
/// </summary>
[System.Serializable]
public enum MenuOpenReason
{
    Home = 0,
    Inventory = 1,
}
