/// <summary>
/// Reply of /friend/remove (no data of its own).
/// </summary>
public class FriendRemoveModel : BaseModel<FriendRemoveModel>
{
}
