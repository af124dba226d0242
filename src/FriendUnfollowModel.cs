/// <summary>
/// Reply of /friend/unfollow (no data of its own).
/// </summary>
public class FriendUnfollowModel : BaseModel<FriendUnfollowModel>
{
}
