using System.Collections.Generic;

/// <summary>
/// Reply of /recommenduser/list: islands the server suggests visiting.
/// </summary>
public class RecommendUserListModel : BaseModel<RecommendUserListModel>
{
	public List<FriendListInfoModel> randomUsers;
}
