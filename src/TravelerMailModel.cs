/// <summary>
/// A letter in the traveler mail box (TravelerModel.mailList).
/// </summary>
public class TravelerMailModel
{
	public int id;
	public string title;
	public string body;
	public int type;
	/// <summary>Kept (locked) by the player; a kept letter counts as read.</summary>
	public bool isFavorite;
}
