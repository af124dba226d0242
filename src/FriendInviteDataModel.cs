/// <summary>
/// Reply of /friendisland/invitedata (no data of its own).
/// </summary>
public class FriendInviteDataModel : BaseModel<FriendInviteDataModel>
{
}
