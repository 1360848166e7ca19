/// <summary>
/// Ways to order items: by name, or by price ascending or descending.
/// </summary>
public enum ItemSortMethod
{
    Name = 0,
    PriceAscending = 1,
    PriceDescending = 2,
}
