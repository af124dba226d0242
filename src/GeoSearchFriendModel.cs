using System.Collections.Generic;

/// <summary>
/// Reply of /geo/searchfriend: the islands of the players near this place (null when none).
/// </summary>
public class GeoSearchFriendModel : BaseModel<GeoSearchFriendModel>
{
	public List<FriendListInfoModel> userList;
}
