/// <summary>
/// Reply of /friend/quickpermit (no data of its own).
/// </summary>
public class FriendQuickPermitModel : BaseModel<FriendQuickPermitModel>
{
}
