/// <summary>
/// Lets an object report which ItemType category it belongs to.
/// </summary>
public interface IItemType
{
    ItemType ItemType { get; }
}
