/// <summary>
/// The shop types the harvest pop-up sorts by: NULL is an item the shop does not sell (ShopType.NONE),
/// such as a harvest.
/// </summary>
public static class PopUpShopType
{
	public const ShopType NULL = ShopType.NONE;
}
