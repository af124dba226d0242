/// <summary>
/// Reply of /friendisland/getisland and /friendisland/getfriendisland: an island as the single-text
/// save of the old format (saveData, a SaveDataModel), with the same visit flags as
/// FriendIslandPartialModel.
/// </summary>
public class FriendIslandGetIslandModel : BaseModel<FriendIslandGetIslandModel>
{
	public string saveData;
	public bool isCatfood;
	public bool isButterfly;
	public bool isFunassyi;
	public string subData;
	public bool alreadyLike;
	public bool alreadyFriend;
}
