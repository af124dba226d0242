/// <summary>
/// Reply of /friendisland/changename (no data of its own).
/// </summary>
public class FriendChangeNameModel : BaseModel<FriendChangeNameModel>
{
}
