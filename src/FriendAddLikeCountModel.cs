/// <summary>
/// Reply of /friendisland/addlike: the liked island with its new like count.
/// </summary>
public class FriendAddLikeCountModel : BaseModel<FriendAddLikeCountModel>
{
	public FriendListInfoModel friendIsland;
}
