/// <summary>
/// Reply of /usersetting/checkpassword: status is "OK" when the password matched.
/// </summary>
public class UserSettingCheckPasswordModel : BaseModel<UserSettingCheckPasswordModel>
{
	public string status;
}
