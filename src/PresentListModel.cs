using System.Collections.Generic;

/// <summary>
/// Reply of /present/list, /present/accept and /serial/input: the gifts waiting in the present
/// box, and a message to show (serial input).
/// </summary>
public class PresentListModel : BaseModel<PresentListModel>
{
	public class Present
	{
		public long id;
		public ItemList item;
		public int itemCount;
		public string message;
	}

	public List<Present> list = new List<Present>();
	public string message;
}
