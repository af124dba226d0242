using System.Collections.Generic;

/// <summary>
/// Reply of /friend/followerlist: one page of the users who have the player's island among their
/// favourites (friends), and how many they are in all (followerCount).
/// </summary>
public class FriendFollowerListModel : BaseModel<FriendFollowerListModel>
{
	public List<FriendListInfoModel> friends;
	public int followerCount;
}
