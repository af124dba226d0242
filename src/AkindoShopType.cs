/// <summary>
/// How the merchant dialog (ShopAkindoDialog) is opened: a normal purchase, or a facility that is sold out.
/// </summary>
public enum AkindoShopType
{
	Default,
	FacilitySoldOut,
}
