/// <summary>
/// A letter as the server sends it when the player's traveler comes home (UserTravelerModel.mails).
/// </summary>
public class UserTravelerMailModel
{
	public int id;
	public string title;
	public string body;
	public int type;
	public bool isFavorite;
}
