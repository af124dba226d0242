/// <summary>
/// A Funassyi pear won from a fruit or a mole: it rises and flies to the shutter like any item
/// taken (GetItemAnimation).
/// </summary>
public class PearFunassyi : GetItemAnimation
{
	public void SetItem(ItemList item, int count)
	{
		SetItem(item, count, UnityEngine.Vector2.one);
	}

	public void StartToShutterAnimation(Pair<ItemList, int> pear)
	{
		StartToShutterAnimation((Drarivan.Models.ItemRewardModel)null);
	}
}
