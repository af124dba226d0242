/// <summary>
/// Reply of /friendisland/create: whether the player's island was registered under its name.
/// </summary>
public class FriendIslandCreateModel : BaseModel<FriendIslandCreateModel>
{
	public bool success;
}
