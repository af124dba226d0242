using System;

/// <summary>
/// An item queued in a processing facility (ProcessingFacilityManager.GetWaitItemList); the first
/// one is the item being made. timeCoefficient divides its making time: 1 is the normal speed, 2 a
/// boosted item made in half the time.
/// </summary>
[Serializable]
public class FacilityWaitItem
{
	public ItemList item = ItemList.NONE;
	public float timeCoefficient = 1f;

	public FacilityWaitItem(ItemList item, float timeCoefficient)
	{
		this.item = item;
		this.timeCoefficient = timeCoefficient;
	}
}
