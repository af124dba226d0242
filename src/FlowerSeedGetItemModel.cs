/// <summary>
/// The answer of /flower/getitem (a seed found on a friend's island): the item id and how many.
/// </summary>
public class FlowerSeedGetItemModel : BaseModel<FlowerSeedGetItemModel>
{
	public int type;
	public int count;
}
