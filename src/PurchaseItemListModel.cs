using System.Collections.Generic;

/// <summary>
/// Reply of /gold/purchaseitemlist: the gold packs on sale.
/// </summary>
public class PurchaseItemListModel : BaseModel<PurchaseItemListModel>
{
	public List<PurchaseItemModel> goldItems = new List<PurchaseItemModel>();
}
