using System.Collections.Generic;

/// <summary>
/// Reply of /friend/followlist: the player's own island and the islands it has among its
/// favourites.
/// </summary>
public class FriendFollowListModel : BaseModel<FriendFollowListModel>
{
	public FriendListInfoModel myIsland;
	public List<FriendListInfoModel> friends;
}
