/// <summary>
/// Four shop kinds, numbered 0 to 3 in declaration order.
/// </summary>
public enum ShopType
{
    Skin,
    Decoration,
    Item,
    Building,
}
