/// <summary>
/// An island as the friend lists show it: its owner (userId), its name, the owner's level, shop
/// level and extended-field level, its likes, the owner's mission title and an address line.
/// </summary>
public class FriendListDetailModel
{
	public int userId;
	public string name;
	public int lv;
	public int shopLv;
	public int extendFieldLv;
	public int likeCount;
	public int titleLevel;
	public string address;
}
