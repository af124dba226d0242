using System;

/// <summary>
/// A seasonal decoration of the shop, as /parameter/get sends it (SHOP_DECOPARTS,
/// CAMPAIGN_DECOPARTS_ITEM_LIST): the item's number and whether it is in season now.
/// </summary>
[Serializable]
public class ShopDecoPartsModel
{
	public int id;
	public bool isSeason;
}
