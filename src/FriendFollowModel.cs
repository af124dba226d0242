/// <summary>
/// Reply of /friend/follow and /friend/forcefollow: a message to show instead of the success flow
/// (null when there is none).
/// </summary>
public class FriendFollowModel : BaseModel<FriendFollowModel>
{
	public string message;
}
