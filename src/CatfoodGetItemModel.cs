/// <summary>
/// Reply of /catfood/getitem: what a cat-food can on a friend's island gave (item name and count)
/// and the text shown when it closes.
/// </summary>
public class CatfoodGetItemModel : BaseModel<CatfoodGetItemModel>
{
	public string type;
	public int count;
	public string text;

	/// <summary>
	/// The item named by type; NONE for a name the game does not know.
	/// </summary>
	public ItemList GetItemType()
	{
		ItemList item;
		if (System.Enum.TryParse<ItemList>(type, out item))
		{
			return item;
		}
		return ItemList.NONE;
	}
}
