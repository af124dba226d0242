/// <summary>
/// Reply of /user/create, /user/my, /save/param and /gold/add: the player's account.
/// </summary>
public class UserMyModel : BaseModel<UserMyModel>
{
	public UserModel my;
}
