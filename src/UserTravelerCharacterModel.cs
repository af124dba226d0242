using UnityEngine;

/// <summary>
/// Another player's traveler met on the way, as the server sends it (UserTravelerModel.others): the
/// island it comes from, what it says, its looks, how long it stays and whether it may be liked (canNice).
/// </summary>
public class UserTravelerCharacterModel
{
	public int id;
	public FriendListDetailModel island;
	public string comment;
	public ItemList head = ItemList.NONE;
	public ItemList body = ItemList.NONE;
	public Color bodyColor = Color.white;
	public float leaveTime;
	public bool canNice;
}
