/// <summary>
/// Reply of /friendisland/create: whether the player's island was registered under its name, and the
/// player's island as the server now has it (also sent when it was registered before).
/// </summary>
public class FriendIslandCreateModel : BaseModel<FriendIslandCreateModel>
{
	public bool success;
	public FriendListInfoModel myIsland;
}
