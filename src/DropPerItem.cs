/// <summary>
/// One entry of a draw table: Per is its weight, Item what it gives and Qua how many.
/// </summary>
public class DropPerItem
{
	public int Per;
	public ItemList Item = ItemList.NONE;
	public int Qua;

	public DropPerItem() {}
	public DropPerItem(int per, ItemList item, int qua)
	{
		Per = per;
		Item = item;
		Qua = qua;
	}
}
