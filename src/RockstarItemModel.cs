/// <summary>
/// An item a star rock may hold: its object id, its weight in the draw and how many come.
/// </summary>
public class RockstarItemModel
{
	public int id;
	public int weight;
	public int count;
}
