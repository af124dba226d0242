/// <summary>
/// Reply of /friendisland/getfriendislanddivided: a friend's island as its divided save (the common
/// text and one text per island; an empty common text when the friend has no divided save), what the
/// visitor may find there (cat food, butterflies, the collaboration visitor, subData), and whether the
/// visitor has liked the island today and has it among its favourites.
/// </summary>
public class FriendIslandPartialModel : BaseModel<FriendIslandPartialModel>
{
	public string common;
	public string island_1;
	public string island_2;
	public bool isCatfood;
	public bool isButterfly;
	public bool isFunassyi;
	public string subData;
	public bool alreadyLike;
	public bool alreadyFriend;
}
