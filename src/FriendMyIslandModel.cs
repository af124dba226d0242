/// <summary>
/// Reply of /friendisland/myisland: the player's own island.
/// </summary>
public class FriendMyIslandModel : BaseModel<FriendMyIslandModel>
{
	public FriendListInfoModel myIsland;
}
