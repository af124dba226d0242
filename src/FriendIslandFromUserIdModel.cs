/// <summary>
/// Reply of /friendisland/getfriendislandinformation: one user's island.
/// </summary>
public class FriendIslandFromUserIdModel : BaseModel<FriendIslandFromUserIdModel>
{
	public FriendListInfoModel friendIsland;
}
