/// <summary>
/// One gold pack on sale in the store, by its store product id.
/// </summary>
public class PurchaseItemModel
{
	public string productId;
}
