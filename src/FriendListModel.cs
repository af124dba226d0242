/// <summary>
/// The friend lists as the boot scene receives them (MoveFriendIslandDialog.SetFriendListInBootScene,
/// which keeps nothing of them).
/// </summary>
public class FriendListModel : BaseModel<FriendListModel>
{
}
