/// <summary>
/// Reply of /event/getfunassyiitem: the item a collaboration visitor gave on a friend's island and
/// how many.
/// </summary>
public class FunassyiGetItemModel : BaseModel<FunassyiGetItemModel>
{
	public string type;
	public int count;
}
