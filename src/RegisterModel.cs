/// <summary>
/// Reply of the /register/* calls: the user id of the account signed in to.
/// </summary>
public class RegisterModel : BaseModel<RegisterModel>
{
	public int userId;
}
