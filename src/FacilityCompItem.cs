using System;

/// <summary>
/// A finished item that waits at its facility until the player taps to take it; a rare one shows
/// the rare-item icon.
/// </summary>
[Serializable]
public class FacilityCompItem
{
	public ItemList item = ItemList.NONE;
	public bool isRareItem;

	public FacilityCompItem(ItemList item, bool isRareItem)
	{
		this.item = item;
		this.isRareItem = isRareItem;
	}
}
